// Stand-in for the Unity engine (not rebuilt): the video player. It decodes no picture; it reads
// the clip's length from the file through TagLibSharp, advances its time with the frame loop while
// playing, and fires loopPointReached when the time reaches the length.
using System;

namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		public event EventHandler loopPointReached;

		public string url { get; set; }
		public bool isLooping { get; set; }
		public bool isPlaying { get; private set; }
		public double time { get; set; }
		public double length { get; private set; }

		/// <summary>
		/// A clip whose length can't be read is logged and not played.
		/// </summary>
		public void Play()
		{
			try
			{
				using (TagLib.File lFile = TagLib.File.Create(url))
				{
					length = lFile.Properties.Duration.TotalSeconds;
				}
				isPlaying = true;
			}
			catch (Exception e)
			{
				Debug.LogError("VideoPlayer cannot play url " + url + ": " + e.Message);
			}
		}

		public void Pause()
		{
			isPlaying = false;
		}

		private void Update()
		{
			if (!isPlaying)
			{
				return;
			}
			time += Time.deltaTime;
			if (time >= length)
			{
				time = 0;
				isPlaying = isLooping;
				loopPointReached?.Invoke(this);
			}
		}
	}
}
