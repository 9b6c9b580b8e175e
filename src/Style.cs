using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The style file's values by key: colours "#RRGGBB[AA]", image paths relative to
/// StreamingAssets, and [x, y] vectors.
/// </summary>
public class Style
{
	private JSONNode mValues;

	public Style(JSONNode pValues)
	{
		mValues = pValues;
	}

	/// <summary>
	/// White when the key is missing or not a colour.
	/// </summary>
	public Color GetColor(InfosEnum pKey)
	{
		Color lColor;
		if (ColorUtility.TryParseHtmlString(mValues[pKey.Value], out lColor))
		{
			return lColor;
		}
		return Color.white;
	}

	/// <summary>
	/// Null when the key or its file is missing.
	/// </summary>
	public Texture2D GetTexture2D(InfosEnum pKey, FilterMode pFilter, TextureWrapMode pWrap)
	{
		string lFile = mValues[pKey.Value];
		if (lFile == null || !File.Exists(lFile = Path.Combine(Application.streamingAssetsPath, lFile)))
		{
			return null;
		}
		Texture2D lTexture = new Texture2D(2, 2);
		lTexture.LoadImage(File.ReadAllBytes(lFile));
		lTexture.filterMode = pFilter;
		lTexture.wrapMode = pWrap;
		return lTexture;
	}

	public Sprite GetSprite(InfosEnum pKey)
	{
		Texture2D lTexture = GetTexture2D(pKey, FilterMode.Trilinear, TextureWrapMode.Clamp);
		if (lTexture == null)
		{
			return null;
		}
		return Sprite.Create(lTexture, new Rect(0, 0, lTexture.width, lTexture.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Zero when the key is missing.
	/// </summary>
	public Vector2 GetVec2(InfosEnum pKey)
	{
		JSONNode lValue = mValues[pKey.Value];
		if (lValue == null)
		{
			return Vector2.zero;
		}
		return new Vector2(lValue[0].AsFloat, lValue[1].AsFloat);
	}

	/// <summary>
	/// Sets the colour and font size of the named text style of text_styles.json; a null text or
	/// an unknown name is left alone.
	/// </summary>
	public static void ApplyOnText(string pName, Text pText)
	{
		JSONNode lStyle = Config.ReadConfigFile("text_styles.json")[pName];
		if (pText == null || lStyle == null)
		{
			return;
		}
		Color lColor;
		if (ColorUtility.TryParseHtmlString(lStyle["color"], out lColor))
		{
			pText.color = lColor;
		}
		pText.fontSize = lStyle["fontSize"].AsInt;
	}
}
