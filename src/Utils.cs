using UnityEngine;
using UnityEngine.UI;

public static class Utils
{
	/// <summary>
	/// Sizes the image to cover the container while keeping its texture's ratio; does nothing
	/// without a texture.
	/// </summary>
	public static void FitRectTr(RawImage pImage, RectTransform pContainer)
	{
		if (pImage.texture == null)
		{
			return;
		}
		Vector2 lSize = pContainer.rect.size;
		float lRatio = (float)pImage.texture.width / pImage.texture.height;

		if (lSize.x / lSize.y > lRatio)
		{
			pImage.rectTransform.sizeDelta = new Vector2(lSize.x, lSize.x / lRatio);
		}
		else
		{
			pImage.rectTransform.sizeDelta = new Vector2(lSize.y * lRatio, lSize.y);
		}
	}
}
