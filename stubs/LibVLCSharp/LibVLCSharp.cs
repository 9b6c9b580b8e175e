// Stand-in for LibVLCSharp's Unity build (VideoLAN; not served, and its native player can't be had):
// the members WebcamPopup calls. It decodes nothing: no video size, no frame, no track. Play state,
// media, time and volume are kept as set.
using System;

namespace LibVLCSharp
{
	public static class Core
	{
		public static void Initialize(string pLibVLCDirectoryPath) { }
	}

	public class LogEventArgs : EventArgs
	{
		public string FormattedLog { get; set; }
	}

	public class LibVLC : IDisposable
	{
		public LibVLC(bool pEnableDebugLogs) { }

		public event EventHandler<LogEventArgs> Log;

		public void Dispose() { }
	}

	public class Media : IDisposable
	{
		public Media(Uri pUri) { }

		/// <summary>
		/// -1: unknown, as for a stream.
		/// </summary>
		public long Duration => -1;

		public void Dispose() { }
	}

	public enum TrackType { Unknown = -1, Audio, Video, Text }
	public enum VideoOrientation { TopLeft, TopRight, BottomLeft, BottomRight, LeftTop, LeftBottom, RightTop, RightBottom }

	public struct VideoTrack
	{
		public VideoOrientation Orientation;
	}

	public struct MediaTrackData
	{
		public VideoTrack Video;
	}

	public class MediaTrack
	{
		public string Name { get; set; }
		public MediaTrackData Data { get; set; }
	}

	public class MediaTrackList
	{
		public uint Count => 0;
		public MediaTrack this[uint pIndex] => throw new IndexOutOfRangeException();
	}

	public class MediaPlayer : IDisposable
	{
		public MediaPlayer(LibVLC pLibVLC) { }

		public Media Media { get; set; }
		public bool IsPlaying { get; private set; }
		public long Time { get; private set; }
		public int Volume { get; private set; } = 100;

		public bool Play() => IsPlaying = true;
		public void Pause() => IsPlaying = false;

		public void Stop()
		{
			IsPlaying = false;
			Time = 0;
		}

		public void SetTime(long pTime) => Time = pTime;
		public void SetVolume(int pVolume) => Volume = pVolume;

		/// <summary>
		/// No video size is known: false, 0 x 0.
		/// </summary>
		public bool Size(uint pNum, ref uint pPx, ref uint pPy)
		{
			pPx = 0;
			pPy = 0;
			return false;
		}

		public IntPtr GetTexture(uint pWidth, uint pHeight, out bool pUpdated)
		{
			pUpdated = false;
			return IntPtr.Zero;
		}

		public MediaTrackList Tracks(TrackType pType) => new MediaTrackList();
		public MediaTrack SelectedTrack(TrackType pType) => null;
		public void Select(MediaTrack pTrack) { }
		public void Unselect(TrackType pType) { }
		public void Dispose() { }
	}
}
