/*
 * Rebuilds its own RectTransform's layout at once on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentFitterRefresh : MonoBehaviour
{
	public void RefreshContentFitters()
	{
		LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
	}
}
