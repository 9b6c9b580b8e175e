using UnityEngine;

/// <summary>
/// A UI animation from the value its target has when it is made to the value it is given, over a
/// duration; UIAnim_Group steps it.
/// </summary>
public abstract class UIAnim
{
	private float mDuration;
	private float mElapsed;

	protected UIAnim(float pDuration)
	{
		mDuration = pDuration;
	}

	/// <summary>
	/// Advances by pDeltaTime and applies; true once the end is reached. A zero duration ends at
	/// the first step.
	/// </summary>
	public bool Step(float pDeltaTime)
	{
		mElapsed += pDeltaTime;
		float lProgress = mDuration > 0 ? Mathf.Clamp(mElapsed / mDuration, 0, 1) : 1;
		Apply(lProgress);
		return lProgress >= 1;
	}

	protected abstract void Apply(float pProgress);
}
