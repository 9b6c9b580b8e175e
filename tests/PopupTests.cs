/*
 * Checks the video and webcam popups. A video node plays its clip and closes at the clip's end or
 * when its hidden button is clicked. A webcam node either fetches a picture over HTTP or opens a
 * stream player, depending on its address. Serve supplies a loopback server with one picture, and
 * disposing it at the end of a test ends its loop. Picture loads and size animations get frames to
 * finish before the asserts.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class PopupTests : SceneTest
{
	/// <summary>
	/// Serves a 16x9 PNG at /cam.png, and 404 for anything else, on a free loopback port.
	/// </summary>
	private static HttpListener Serve(out string pAddress)
	{
		// Port 0 lets the system pick a free port. The probe is stopped at once so HttpListener
		// can bind that same port.
		TcpListener lProbe = new TcpListener(IPAddress.Loopback, 0);
		lProbe.Start();
		pAddress = "http://127.0.0.1:" + ((IPEndPoint)lProbe.LocalEndpoint).Port + "/";
		lProbe.Stop();
		HttpListener lServer = new HttpListener();
		lServer.Prefixes.Add(pAddress);
		lServer.Start();
		byte[] lPicture = Png(16, 9);
		Task.Run(() =>
		{
			try
			{
				// The loop runs until the listener is disposed; GetContext then throws, and the
				// catch ends the task quietly.
				while (true)
				{
					HttpListenerContext lContext = lServer.GetContext();
					if (lContext.Request.Url.AbsolutePath == "/cam.png")
					{
						lContext.Response.OutputStream.Write(lPicture);
					}
					else
					{
						lContext.Response.StatusCode = 404;
					}
					lContext.Response.Close();
				}
			}
			catch (Exception) { }
		});
		return lServer;
	}

	private WebcamPopup Webcam(string pName, string pAddress)
	{
		Program.BuildApplication();
		WebcamPopup lPopup = Program.BuildWebcamPopup();
		lPopup.Init(new DataNode { Name = pName, ContentNode = JSON.Parse("{ \"url\": \"" + pAddress + "\" }") }, null, Program.LoadStyle());
		return lPopup;
	}

	private static Vector2 Size(WebcamPopup pPopup, string pChild)
	{
		return ((RectTransform)pPopup.transform.Find(pChild)).sizeDelta;
	}

	[Fact]
	public void VideoPopupPlaysTheNodesVideoAndClosesItselfAtItsEnd()
	{
		string lClip = Write("medias/clip.mp4", Mp4(500));
		BaseApplication lApplication = Program.BuildApplication();
		VideoPopup lPopup = Program.BuildVideoPopup();
		lPopup.Init(Node("video", "{ \"video\": \"clip.mp4\" }"), null, Program.LoadStyle());
		VideoPlayer lPlayer = lPopup.GetComponentInChildren<VideoPlayer>();

		Assert.Same(lApplication.MainCanvas.transform, lPopup.transform.parent);
		// The node's file name resolves to the full path that Write returned under medias.
		Assert.Equal(lClip, lPlayer.url);
		Assert.True(lPlayer.isPlaying);
		// The position and size come from VideoPopup_position and VideoPopup_size in the setup's
		// style.
		Assert.Equal(new Vector2(10, 20), ((RectTransform)lPlayer.transform).anchoredPosition);
		Assert.Equal(new Vector2(640, 360), ((RectTransform)lPlayer.transform).sizeDelta);
		// The half-second clip runs out between the 28th and 32nd frame, and reaching its end
		// destroys the popup.
		Engine.Frames(28);
		Assert.True(lPopup);
		Engine.Frames(4);
		Assert.False(lPopup);

		VideoPopup lClosed = Program.BuildVideoPopup();
		lClosed.Init(Node("video", "{ \"video\": \"clip.mp4\" }"), null, Program.LoadStyle());
		// Clicking the hidden close button also closes the popup; the destruction shows only after
		// a frame.
		lClosed.transform.Find("HiddenCloseButton").GetComponent<Button>().onClick.Invoke();
		Engine.Frame();
		Assert.False(lClosed);
	}

	[Fact]
	public void WebcamPictureIsFetchedSizedSwitchedAndResetOnClose()
	{
		using HttpListener lServer = Serve(out string lAddress);
		WebcamPopup lPopup = Webcam("Cam", lAddress + "cam.png");
		Engine.Frames(2);

		Assert.Equal("Cam", lPopup.transform.Find("Title").GetComponent<Text>().text);
		Assert.True(lPopup.PanoImg.enabled);
		Assert.False(lPopup.m_CanvasScreen.enabled);
		Assert.Equal(16, lPopup.PanoImg.sprite.texture.width);
		// The 16x9 picture is fitted to a width of 1024.
		Assert.Equal(1024, lPopup.PanoImg.rectTransform.sizeDelta.x, 0.01);

		// The switch animates, so 20 frames let it finish. Back from full screen, the background
		// is 1024x576 at 16:9, shifted 200 right.
		lPopup.SwitchFullScreen();
		Engine.Frames(20);
		Assert.Equal(new Vector2(1920, 1080), Size(lPopup, "Background"));
		Assert.Equal(new Vector2(1920, 1080), Size(lPopup, "PanoImg"));
		lPopup.SwitchFullScreen();
		Engine.Frames(20);
		Assert.Equal(new Vector2(1024, 576), Size(lPopup, "Background"));
		Assert.Equal(new Vector2(200, 0), ((RectTransform)lPopup.transform.Find("Background")).anchoredPosition);

		lPopup.Close();
		Engine.Frame();
		Assert.False(lPopup.gameObject.activeSelf);
		Assert.Null(lPopup.PanoImg.sprite);
		Assert.False(lPopup.PanoImg.enabled);
		lPopup.SetPano("Again", lAddress + "cam.png");
		Assert.True(lPopup.gameObject.activeSelf);
	}

	[Fact]
	public void WebcamLogsFailedAndUnsupportedAddressesAndIgnoresASecondLoad()
	{
		using HttpListener lServer = Serve(out string lAddress);
		WebcamPopup lPopup = Webcam("Cam", lAddress + "missing.jpg");
		// A second SetPano before the first load has ended is ignored, as the unchanged title
		// shows.
		lPopup.SetPano("Other", lAddress + "cam.png");
		Assert.Equal("Cam", lPopup.transform.Find("Title").GetComponent<Text>().text);
		Engine.Frames(2);

		string lError = Assert.Single(mErrors);
		Assert.Contains("404", lError);
		Assert.Contains("La ressource demandée n’a pas été trouvée par le serveur.", lError);
		Assert.Contains("Le serveur a renvoyé une réponse d'erreur.", lError);
		Assert.Null(lPopup.PanoImg.sprite);

		Webcam("Gif", lAddress + "cam.gif");
		// An unsupported extension is refused during Init, before any frame runs.
		Assert.Contains("Le format .gif du fichier de la webcam: Gif n’est pas géré.", mErrors[1]);
	}

	[Fact]
	public void WebcamStreamOpensThePlayerAndForwardsItsControls()
	{
		WebcamPopup lPopup = Webcam("Live", "rtsp://127.0.0.1/live");

		Assert.True(lPopup.m_CanvasScreen.enabled);
		Assert.False(lPopup.PanoImg.enabled);
		Assert.Equal("rtsp://127.0.0.1/live", lPopup.m_Path);
		Assert.True(lPopup.IsPlaying);
		lPopup.Pause();
		Assert.False(lPopup.IsPlaying);
		lPopup.Play();
		// Seeks are relative: +500 then -200 leave the time at 300.
		lPopup.Seek(500);
		lPopup.Seek(-200);
		Assert.Equal(300, lPopup.Time);
		lPopup.SetVolume(40);
		Assert.Equal(40, lPopup.Volume);
		lPopup.Stop();
		Assert.False(lPopup.IsPlaying);
		// A frame after Stop must run without throwing.
		Engine.Frame();
	}
}
