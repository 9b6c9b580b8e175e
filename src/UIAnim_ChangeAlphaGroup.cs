/*
 * Fades a UI element's CanvasGroup alpha linearly from its value at construction to the target as
 * UIAnim.Step feeds in progress.
 */
using UnityEngine;

/// <summary>
/// Fades the target's CanvasGroup, which is added when missing.
/// </summary>
public class UIAnim_ChangeAlphaGroup : UIAnim
{
	private CanvasGroup mGroup;
	private float mStart;
	private float mTarget;

	public UIAnim_ChangeAlphaGroup(float pDuration, RectTransform pRectTr, float target = 1) : base(pDuration)
	{
		mGroup = pRectTr.GetComponent<CanvasGroup>();
		if (mGroup == null)
		{
			mGroup = pRectTr.gameObject.AddComponent<CanvasGroup>();
		}
		// Taken now, not at the first step.
		mStart = mGroup.alpha;
		mTarget = target;
	}

	protected override void Apply(float pProgress)
	{
		mGroup.alpha = mStart + (mTarget - mStart) * pProgress;
	}
}
