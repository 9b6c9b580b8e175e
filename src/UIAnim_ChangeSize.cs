/*
 * Animates a RectTransform's sizeDelta linearly from its size at construction to a target, with
 * progress coming from UIAnim.Step.
 */
using UnityEngine;

/// <summary>
/// Resizes the target's sizeDelta.
/// </summary>
public class UIAnim_ChangeSize : UIAnim
{
	private RectTransform mRectTr;
	private Vector2 mStart;
	private Vector2 mTarget;

	public UIAnim_ChangeSize(float pDuration, RectTransform pRectTr, Vector2 pTarget) : base(pDuration)
	{
		mRectTr = pRectTr;
		mStart = pRectTr.sizeDelta;
		mTarget = pTarget;
	}

	protected override void Apply(float pProgress)
	{
		// For example, (100, 50) to (200, 50) at 0.5 gives (150, 50).
		mRectTr.sizeDelta = mStart + (mTarget - mStart) * pProgress;
	}
}
