using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Where the media files are: StreamingAssets/medias, with their thumbnails in medias/thumbnails.
/// </summary>
public class MediaManager
{
	private static MediaManager mInstance;

	private static readonly HashSet<string> mVideoExts = new HashSet<string> { ".mp4", ".avi", ".m3u8" };

	public static MediaManager GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = new MediaManager();
		}
		return mInstance;
	}

	public bool IsVideo(string pPath)
	{
		return mVideoExts.Contains(Path.GetExtension(pPath));
	}

	public string GetThumbnailPath(string pPath)
	{
		if (pPath == null)
		{
			return null;
		}
		return Path.Combine(Application.streamingAssetsPath, "medias", "thumbnails", Path.GetFileName(pPath));
	}

	/// <summary>
	/// A URL or a rooted path is returned as it is.
	/// </summary>
	public string GetVideo(string pName)
	{
		if (pName.Contains("://") || Path.IsPathRooted(pName))
		{
			return pName;
		}
		return Path.Combine(Application.streamingAssetsPath, "medias", pName);
	}
}
