using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAnim_Group
{
	private List<UIAnim> mAnimations = new List<UIAnim>();

	public void AddAnimation(UIAnim pAnimation)
	{
		mAnimations.Add(pAnimation);
	}

	/// <summary>
	/// Steps all the animations together, a step a frame, until every one has ended.
	/// </summary>
	public IEnumerator DoAnimation()
	{
		float lDeltaTime = 0;
		while (true)
		{
			bool lEnded = true;
			foreach (UIAnim lAnimation in mAnimations)
			{
				lEnded &= lAnimation.Step(lDeltaTime);
			}
			if (lEnded)
			{
				yield break;
			}
			yield return null;
			lDeltaTime = Time.deltaTime;
		}
	}
}
