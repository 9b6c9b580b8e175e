/*
 * Slides a RectTransform's anchoredPosition3D linearly from its position at construction to a
 * target as UIAnim.Step supplies progress.
 */
using UnityEngine;

/// <summary>
/// Moves the target's anchored position.
/// </summary>
public class UIAnim_GoToPosition : UIAnim
{
	private RectTransform mRectTr;
	private Vector3 mStart;
	private Vector3 mTarget;

	public UIAnim_GoToPosition(float pDuration, RectTransform pRectTr, Vector3 pTarget) : base(pDuration)
	{
		mRectTr = pRectTr;
		// Fixed here, so moves made after construction are overwritten at the first step.
		mStart = pRectTr.anchoredPosition3D;
		mTarget = pTarget;
	}

	protected override void Apply(float pProgress)
	{
		mRectTr.anchoredPosition3D = mStart + (mTarget - mStart) * pProgress;
	}
}
