using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class TexturesUtils
{
	/// <summary>
	/// Loads the image file into a new texture on pImage; a file that can't be read is logged.
	/// </summary>
	public static IEnumerator TextureFromFile_Coroutine(string pPath, RawImage pImage)
	{
		using UnityWebRequest lRequest = UnityWebRequestTexture.GetTexture(pPath, false);
		yield return lRequest.SendWebRequest();

		if (lRequest.result == UnityWebRequest.Result.Success)
		{
			pImage.texture = ((DownloadHandlerTexture)lRequest.downloadHandler).texture;
		}
		else
		{
			Debug.LogError(pPath + " : " + lRequest.error);
		}
	}
}
