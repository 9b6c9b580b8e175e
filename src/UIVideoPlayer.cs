/*
 * Wraps the object's VideoPlayer: Init finds it and sets looping, and must come first, since
 * Player is null until then; SetVideo and PlayPause then act on it.
 */
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Drives the VideoPlayer of its object.
/// </summary>
public class UIVideoPlayer : MonoBehaviour
{
	public VideoPlayer Player { get; private set; }

	public void Init(bool pLoop)
	{
		Player = GetComponent<VideoPlayer>();
		Player.isLooping = pLoop;
	}

	public void SetVideo(string pPath)
	{
		Player.url = pPath;
	}

	public void PlayPause(bool pPause)
	{
		if (pPause)
		{
			Player.Pause();
		}
		else
		{
			Player.Play();
		}
	}
}
