/*
 * Main picks one scene by its first argument, builds its objects with the builders below, then
 * calls Engine.Frame for frames and prints a text description of what the objects hold. Ui creates
 * prefab roots inactive, the builders set fields, and Active then wakes the whole hierarchy at
 * once. Node files become DataNode lists. In the list, first and selection scenes, each node gets
 * its own prefab instance and Init call. The map scene runs one frame per line read from standard
 * input and prints the map after each frame. Bad arguments print the usage and return 2.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Plays Unity's part for each scene: builds the objects as the scene and its prefabs hold them,
/// sets their serialized fields before they wake, runs frames and prints what the screen shows.
/// Run from the repo root: dotnet run --project example -- SCENE ...
/// </summary>
public static class Program
{
	/// <summary>
	/// Returns 0 after a scene has run and 2 when no case matches. Each case checks the exact
	/// argument count, so "list" with no file, or with extra words, falls through to the usage
	/// line.
	/// </summary>
	public static int Main(string[] pArgs)
	{
		switch (pArgs.FirstOrDefault())
		{
			// "touch" selects the TouchManager and MapDriver driver, and "pose" selects
			// MapDriverCartoCentric; any other second word prints the usage.
			case "map" when pArgs.Length == 2 && (pArgs[1] == "touch" || pArgs[1] == "pose"):
				RunMap(pArgs[1] == "touch");
				return 0;
			case "list" when pArgs.Length == 2:
				RunList(LoadNodes(pArgs[1]));
				return 0;
			case "first" when pArgs.Length == 2:
				RunFirst(LoadNodes(pArgs[1]));
				return 0;
			case "selection" when pArgs.Length == 2:
				RunSelection(LoadNodes(pArgs[1]));
				return 0;
			case "video" when pArgs.Length == 2:
				// Only the file's first node is played.
				RunVideo(LoadNodes(pArgs[1])[0]);
				return 0;
			// The popup's title and stream URL come straight from the command line, with no node
			// file.
			case "webcam" when pArgs.Length == 3:
				RunWebcam(pArgs[1], pArgs[2]);
				return 0;
		}
		Console.Error.WriteLine("usage: map touch|pose | list FILE | first FILE | selection FILE | video FILE | webcam NAME URL");
		return 2;
	}

	#region Scene builders

	/// <summary>
	/// A UI object under pParent; without a parent it is a prefab's root, made inactive so that the
	/// caller sets its fields before it wakes.
	/// </summary>
	public static GameObject Ui(string pName, Transform pParent, params Type[] pComponents)
	{
		GameObject lObject = new GameObject(pName, typeof(RectTransform));
		// An inactive root keeps every component added below, and every child built under it
		// later, from waking until Active is called. A child is left active itself, so it wakes
		// together with its root.
		lObject.SetActive(pParent != null);
		// worldPositionStays false keeps the child's local layout values. With a null parent the
		// object stays at the scene's top level.
		lObject.transform.SetParent(pParent, false);
		foreach (Type lType in pComponents)
		{
			lObject.AddComponent(lType);
		}
		return lObject;
	}

	/// <summary>
	/// Returns its argument, so a builder can wake a root and read its component in one expression.
	/// </summary>
	private static GameObject Active(GameObject pObject)
	{
		pObject.SetActive(true);
		return pObject;
	}

	/// <summary>
	/// The application's root with its main canvas and its availability module.
	/// </summary>
	public static BaseApplication BuildApplication()
	{
		// The canvas is woken before the application, and its size is set to the screen so that
		// children lay out against the full screen.
		GameObject lCanvas = Active(Ui("MainCanvas", null, typeof(Canvas)));
		((RectTransform)lCanvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		GameObject lApplication = new GameObject("Application");
		// The object is kept inactive while MainCanvas is assigned, so BaseApplication's Awake,
		// which stores the static instance, runs with the canvas already set.
		lApplication.SetActive(false);
		BaseApplication lBase = lApplication.AddComponent<BaseApplication>();
		lBase.MainCanvas = lCanvas.GetComponent<Canvas>();
		// Sharing the scene with the application lets BaseApplication.GetModule find this module
		// through FindObjectOfType.
		lApplication.AddComponent<AvailablityModule>();
		lApplication.SetActive(true);
		return lBase;
	}

	/// <summary>
	/// The map scene: its driver (TouchManager and MapDriver, or a driving object with
	/// MapDriverCartoCentric) first, so that it updates before the viewer; the viewer at world
	/// (-4, 0, -4) with one child and its camera at local (4, 10, 4); the map's layers and module.
	/// </summary>
	public static Map2DViewer BuildMap(bool pTouch)
	{
		GameObject lDriver = new GameObject(pTouch ? "TouchManager" : "Pose");
		// It stays inactive until its map field points at the viewer.
		lDriver.SetActive(false);
		if (pTouch)
		{
			lDriver.AddComponent<TouchManager>();
		}
		// The component is kept as a MonoBehaviour, and its map field is set further down
		// according to its actual type.
		MonoBehaviour lDriverComponent = pTouch ? lDriver.AddComponent<MapDriver>() : lDriver.AddComponent<MapDriverCartoCentric>();

		GameObject lViewer = new GameObject("Map2DViewer");
		lViewer.SetActive(false);
		// Together with the camera's local (4, 10, 4), this puts the camera at world (0, 10, 0):
		// -4 + 4 = 0 on x and z.
		lViewer.transform.position = new Vector3(-4, 0, -4);
		new GameObject("Tiles").transform.SetParent(lViewer.transform, false);
		Camera lCamera = new GameObject("MapCamera", typeof(Camera)).GetComponent<Camera>();
		lCamera.transform.SetParent(lViewer.transform, false);
		lCamera.transform.localPosition = new Vector3(4, 10, 4);
		// It starts at 1, and DescribeMap prints whatever size the map has set after each frame.
		lCamera.orthographicSize = 1;
		Map2DViewer lMap = lViewer.AddComponent<Map2DViewer>();
		lMap.mapCamera = lCamera;

		// These layer objects are created active at the scene level. Carto2D wakes at once and
		// reads TabCoord from config.json, so that file has to be readable before the map scene is
		// built.
		new GameObject("POI", typeof(POIModule));
		new GameObject("Tracks", typeof(TrackModule));
		new GameObject("YouAreHere", typeof(YouAreHerePOI));
		new GameObject("Carto2D", typeof(Carto2DModule));

		if (lDriverComponent is MapDriver lMapDriver)
		{
			lMapDriver.map = lMap;
		}
		else
		{
			((MapDriverCartoCentric)lDriverComponent).map = lMap;
		}
		// The viewer is activated, and so wakes, before its driver.
		lViewer.SetActive(true);
		lDriver.SetActive(true);
		return lMap;
	}

	/// <summary>
	/// The point-of-interest tile's prefab.
	/// </summary>
	public static DptFicheListItem BuildFicheListItem()
	{
		// Every child is built while the root is inactive, so DptFicheListItem wakes only at
		// Active, with its whole hierarchy present.
		GameObject lRoot = Ui("DptFicheListItem", null, typeof(DptFicheListItem));
		Transform lBackground = Ui("WhiteBackground", lRoot.transform).transform;
		Transform lMask = Ui("MediaMask", lBackground).transform;
		((RectTransform)lMask).sizeDelta = new Vector2(215, 140);
		Ui("Image", lMask, typeof(RawImage));
		Transform lPin = Ui("PinSquare", lRoot.transform, typeof(Image)).transform;
		Ui("Circle", lPin, typeof(Image));
		// DescribeFicheListItem and DescribeLayout look these child names up as Find paths, such
		// as Dispo/Image/Text, so renaming a child breaks those lookups.
		Ui("Text", lRoot.transform, typeof(Text));
		Ui("City", lRoot.transform, typeof(Text));
		// Dispo and its tag Image each carry ContentFitterRefresh, which rebuilds only its own
		// RectTransform's layout.
		Transform lDispo = Ui("Dispo", lRoot.transform, typeof(ContentFitterRefresh)).transform;
		Transform lTag = Ui("Image", lDispo, typeof(Image), typeof(ContentFitterRefresh)).transform;
		Ui("Text", lTag, typeof(Text));
		return Active(lRoot).GetComponent<DptFicheListItem>();
	}

	/// <summary>
	/// The leading tile's prefab.
	/// </summary>
	public static DptFirstFicheItem BuildFirstFicheItem()
	{
		// The root's own Image holds the colour that RunFirst prints.
		GameObject lRoot = Ui("DptFirstFicheItem", null, typeof(Image), typeof(DptFirstFicheItem));
		Ui("Text", lRoot.transform, typeof(Text));
		Ui("Image", lRoot.transform, typeof(Image));
		RectTransform lWrapper = (RectTransform)Ui("RawImageWrapper", lRoot.transform).transform;
		// The wrapper starts at 400x220, and RunFirst's resizes report how its size changes.
		lWrapper.sizeDelta = new Vector2(400, 220);
		Ui("RawImage", lWrapper, typeof(RawImage));
		return Active(lRoot).GetComponent<DptFirstFicheItem>();
	}

	/// <summary>
	/// The selection button's prefab.
	/// </summary>
	public static DptFirstMenuSelectionItem BuildSelectionItem()
	{
		// RunSelection reads the Text's text and the Image's colour after Init.
		GameObject lRoot = Ui("DptFirstMenuSelectionItem", null, typeof(DptFirstMenuSelectionItem));
		Ui("Text", lRoot.transform, typeof(Text));
		Ui("Image", lRoot.transform, typeof(Image));
		return Active(lRoot).GetComponent<DptFirstMenuSelectionItem>();
	}

	/// <summary>
	/// The video popup's prefab: a hidden close button and the video player.
	/// </summary>
	public static VideoPopup BuildVideoPopup()
	{
		GameObject lRoot = Ui("VideoPopup", null, typeof(VideoPopup));
		Ui("HiddenCloseButton", lRoot.transform, typeof(Button));
		// The VideoPlayer shares its object with the RawImage and UIVideoPlayer, and RunVideo
		// finds it through GetComponentInChildren.
		Ui("Video", lRoot.transform, typeof(RawImage), typeof(VideoPlayer), typeof(UIVideoPlayer));
		return Active(lRoot).GetComponent<VideoPopup>();
	}

	/// <summary>
	/// The webcam popup's prefab: the stream display and close button on the root, then the title,
	/// the picture and the background as third child. It plays nothing on awake.
	/// </summary>
	public static WebcamPopup BuildWebcamPopup()
	{
		// RawImage and Button are added to the root before WebcamPopup, so they exist when it
		// wakes.
		GameObject lRoot = Ui("WebcamPopup", null, typeof(RawImage), typeof(Button), typeof(WebcamPopup));
		Ui("Title", lRoot.transform, typeof(Text));
		GameObject lPicture = Ui("PanoImg", lRoot.transform, typeof(Image));
		Ui("Background", lRoot.transform, typeof(Image));
		WebcamPopup lPopup = lRoot.GetComponent<WebcamPopup>();
		// Both fields are set while the root is still inactive, so WebcamPopup's Awake already
		// sees them.
		lPopup.PanoImg = lPicture.GetComponent<Image>();
		lPopup.m_PlayOnAwake = false;
		return Active(lRoot).GetComponent<WebcamPopup>();
	}

	public static Style LoadStyle()
	{
		// style.json is read from StreamingAssets/config again on each call.
		return new Style(Config.ReadConfigFile("style.json"));
	}

	/// <summary>
	/// The nodes of a node file, parents before their children: [{ "id", "name", "content",
	/// "point": [x, y] (optional), "children": [...] (optional) }].
	/// </summary>
	public static List<DataNode> LoadNodes(string pFile)
	{
		List<DataNode> lNodes = new List<DataNode>();
		// The whole file is parsed at once, and its top level must be a JSON array.
		AddNodes(JSON.Parse(File.ReadAllText(pFile)), null, lNodes);
		return lNodes;
	}

	/// <summary>
	/// Depth-first: each node is added before recursing into its children, which gives the
	/// parent-first order. pParent is null at the top level.
	/// </summary>
	private static void AddNodes(JSONNode pArray, DataNode pParent, List<DataNode> pNodes)
	{
		for (int i = 0; i < pArray.Count; i++)
		{
			JSONNode lJson = pArray[i];
			DataNode lNode = new DataNode { Id = lJson["id"], Name = lJson["name"], ContentNode = lJson["content"], Parent = pParent };
			// Only entries with a point get a MapObject. For example, "point": [3, 7] gives a
			// Point at longitude 3, latitude 7.
			if (lJson["point"] != null)
			{
				lNode.MapObject = new Point(new GPSCoords(lJson["point"][0].AsDouble, lJson["point"][1].AsDouble));
			}
			pNodes.Add(lNode);
			if (lJson["children"] != null)
			{
				AddNodes(lJson["children"], lNode, pNodes);
			}
		}
	}

	#endregion

	#region Scenes

	private static void RunMap(bool pTouch)
	{
		Map2DViewer lMap = BuildMap(pTouch);
		// In pose mode the driver object's transform is the pose that input lines move. Touch mode
		// leaves this null and never reads it.
		Transform lPose = pTouch ? null : UnityEngine.Object.FindObjectOfType<MapDriverCartoCentric>().transform;
		string lLine;
		while ((lLine = Console.ReadLine()) != null)
		{
			// A line holds space-separated groups of comma-separated floats, parsed with the
			// invariant culture. For example, "100,200 300,400" gives two groups of two numbers.
			float[][] lValues = lLine.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
			if (pTouch)
			{
				// Each group becomes one finger at screen (x, y), and an empty line sets no
				// touches.
				Input.SetTouches(lValues.Select(v => new Vector2(v[0], v[1])).ToArray());
			}
			else if (lValues.Length == 3)
			{
				lPose.localPosition = new Vector3(lValues[0][0], lValues[1][0], lValues[2][0]);
			}
			Engine.Frame();
			Console.WriteLine(DescribeMap(lMap));
		}
	}

	/// <summary>
	/// Zoom level, orthographic size, camera position in metres, then the grid from its top row:
	/// '#' where the tile shows a tile file, '.' for the 2x2 no-data texture or none.
	/// </summary>
	public static string DescribeMap(Map2DViewer pMap)
	{
		// The camera's local position is converted to map metres at the current zoom and printed
		// rounded to whole metres.
		WorldCoords lCamera = pMap.SceneLocalCoordsToLambert93Coords(pMap.mapCamera.transform.localPosition, pMap.currentZoom);
		string lText = string.Format("zoom {0} size {1:0.###} camera {2:0} {3:0}", pMap.currentZoom, pMap.mapCamera.orthographicSize, lCamera.x, lCamera.y);
		// The picture is indexed [z, x] by each tile's local grid position. Cells that no tile
		// lands on keep the default char.
		char[,] lPicture = new char[8, 8];
		for (int i = 0; i < pMap.grid.childCount; i++)
		{
			Transform lTile = pMap.grid.GetChild(i);
			MeshRenderer lRenderer = lTile.GetComponent<MeshRenderer>();
			if (lRenderer != null)
			{
				Texture lTexture = lRenderer.material.mainTexture;
				// Casting to int picks a tile's row and column, so only tiles at local positions
				// 0..7 fit the picture. A texture that isn't 2x2 counts as a loaded tile file.
				lPicture[(int)lTile.localPosition.z, (int)lTile.localPosition.x] = lTexture != null && (lTexture.width != 2 || lTexture.height != 2) ? '#' : '.';
			}
		}
		// Row z = 7 is printed first.
		for (int lRow = 7; lRow >= 0; lRow--)
		{
			lText += "\n" + new string(Enumerable.Range(0, 8).Select(c => lPicture[lRow, c]).ToArray());
		}
		return lText;
	}

	private static void RunList(List<DataNode> pNodes)
	{
		BaseApplication lApplication = BuildApplication();
		Style lStyle = LoadStyle();
		// Each node gets its own tile, Init under the main canvas, and 30 frames before its state
		// is printed.
		foreach (DataNode lNode in pNodes)
		{
			DptFicheListItem lItem = BuildFicheListItem();
			lItem.Init(lNode, lApplication.MainCanvas.transform, lStyle);
			Engine.Frames(30);
			Console.WriteLine(DescribeFicheListItem(lItem));
			// The first height is 210 scaled by the screen width: 210 on a 1920 px wide screen,
			// 105 on a 960 px one. The second is a fixed 100.
			foreach (float lHeight in new[] { 210 * DepartementalMenuManager.ScreenScale, 100 })
			{
				// With duration 0, the layout printed next is whatever Resize applied before its
				// first yield, because StartCoroutine runs up to that point at once.
				lItem.StartCoroutine(lItem.Resize(new Vector2(215, lHeight), 0));
				Console.WriteLine("  resized to height " + lHeight + ": " + DescribeLayout(lItem.RectTr, "PinSquare", "Text", "PinSquare/Circle", "City", "WhiteBackground"));
			}
			// OnClose is started and given one frame before the next node's tile is built.
			lItem.StartCoroutine(lItem.OnClose());
			Engine.Frame();
		}
	}

	public static string DescribeFicheListItem(DptFicheListItem pItem)
	{
		// The tag reads "hidden" when Dispo itself is inactive; otherwise it gives the tag's text
		// and colour.
		Transform lDispo = pItem.RectTr.Find("Dispo");
		Texture lImage = pItem.RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>().texture;
		return string.Format("{0} | city {1} | pin {2} | image {3} | tag {4}",
			pItem.RectTr.Find("Text").GetComponent<Text>().text,
			pItem.RectTr.Find("City").GetComponent<Text>().text,
			pItem.RectTr.Find("PinSquare").GetComponent<Image>().color,
			lImage == null ? "none" : lImage.width + "x" + lImage.height,
			lDispo.gameObject.activeSelf ? lDispo.Find("Image/Text").GetComponent<Text>().text + " " + lDispo.Find("Image").GetComponent<Image>().color : "hidden");
	}

	/// <summary>
	/// Position and size of each named child, and its alpha where a CanvasGroup sets one.
	/// </summary>
	public static string DescribeLayout(RectTransform pRoot, params string[] pChildren)
	{
		return string.Join("; ", pChildren.Select(n =>
		{
			// Each name is a path relative to pRoot, such as PinSquare/Circle.
			RectTransform lChild = (RectTransform)pRoot.Find(n);
			CanvasGroup lGroup = lChild.GetComponent<CanvasGroup>();
			return n + " at " + lChild.anchoredPosition + " size " + lChild.sizeDelta + (lGroup == null ? "" : " alpha " + lGroup.alpha);
		}));
	}

	private static void RunFirst(List<DataNode> pNodes)
	{
		BaseApplication lApplication = BuildApplication();
		Style lStyle = LoadStyle();
		foreach (DataNode lNode in pNodes)
		{
			DptFirstFicheItem lItem = BuildFirstFicheItem();
			lItem.Init(lNode, lApplication.MainCanvas.transform, lStyle);
			// The background and icon are read once, right after Init, and each prints "none" when
			// it is unset.
			RawImage lBackground = lItem.RectTr.Find("RawImageWrapper/RawImage").GetComponent<RawImage>();
			Sprite lIcon = lItem.RectTr.Find("Image").GetComponent<Image>().sprite;
			Console.WriteLine(string.Format("{0} | colour {1} | icon {2} | background {3}", lItem.RectTr.Find("Text").GetComponent<Text>().text, lItem.RectTr.GetComponent<Image>().color,
				lIcon == null ? "none" : lIcon.rect.width + "x" + lIcon.rect.height, lBackground.texture == null ? "none" : lBackground.texture.width + "x" + lBackground.texture.height));
			// Five sizes. The first height is 134 scaled to the screen: 134 at 1920 px wide, 67 at
			// 960.
			foreach (Vector2 lSize in new[] { new Vector2(200, 134 * DepartementalMenuManager.ScreenScale), new Vector2(410, 350), new Vector2(266, 350), new Vector2(420, 240), new Vector2(300, 300) })
			{
				lItem.StartCoroutine(lItem.Resize(lSize, 0));
				Console.WriteLine("  resized to " + lSize + ": " + DescribeLayout(lItem.RectTr, "Image", "Text", "RawImageWrapper") + "; background colour " + lBackground.color);
			}
		}
	}

	private static void RunSelection(List<DataNode> pNodes)
	{
		// The application is still built before any item, although Init receives a null parent.
		BuildApplication();
		Style lStyle = LoadStyle();
		foreach (DataNode lNode in pNodes)
		{
			DptFirstMenuSelectionItem lItem = BuildSelectionItem();
			lItem.Init(lNode, null, lStyle);
			Console.WriteLine(lItem.RectTr.Find("Text").GetComponent<Text>().text + " | colour " + lItem.RectTr.Find("Image").GetComponent<Image>().color);
		}
	}

	private static void RunVideo(DataNode pNode)
	{
		BuildApplication();
		VideoPopup lPopup = BuildVideoPopup();
		lPopup.Init(pNode, null, LoadStyle());
		// url and length are read right after Init, before any frame has run.
		VideoPlayer lPlayer = lPopup.GetComponentInChildren<VideoPlayer>();
		RectTransform lVideo = (RectTransform)lPlayer.transform;
		Console.WriteLine("playing " + lPlayer.url + " (" + lPlayer.length + " s) at " + lVideo.anchoredPosition + " size " + lVideo.sizeDelta);
		// At most 36000 frames run (60 × 600). The loop stops early once the popup is destroyed,
		// since Unity's bool conversion of a destroyed object is false.
		for (int lFrame = 1; lFrame <= 60 * 600 && lPopup; lFrame++)
		{
			Engine.Frame();
			// This prints on the frame the popup vanished, which is the last frame the loop runs.
			if (!lPopup)
			{
				Console.WriteLine("closed itself at frame " + lFrame + " (" + Time.time.ToString("0.00") + " s)");
			}
		}
	}

	private static void RunWebcam(string pName, string pUrl)
	{
		BuildApplication();
		WebcamPopup lPopup = BuildWebcamPopup();
		// The URL is JSON-encoded before it is spliced in, so quotes or backslashes keep the
		// content a valid {"url": ...} object.
		lPopup.Init(new DataNode { Name = pName, ContentNode = JSON.Parse("{\"url\": " + System.Text.Json.JsonSerializer.Serialize(pUrl) + "}") }, null, LoadStyle());
		// Two frames pass before the first description.
		Engine.Frames(2);
		Console.WriteLine(DescribeWebcam(lPopup));
		foreach (string lStep in new[] { "full screen", "framed" })
		{
			// SwitchFullScreen is called twice, labelled full screen and then framed, with 30
			// frames after each call before the layout is printed.
			lPopup.SwitchFullScreen();
			Engine.Frames(30);
			Console.WriteLine(lStep + ": " + DescribeLayout(lPopup.RectTr, "PanoImg", "Background"));
		}
		// After Close and two frames, the same description shows the popup's state.
		lPopup.Close();
		Engine.Frames(2);
		Console.WriteLine("closed: " + DescribeWebcam(lPopup));
	}

	public static string DescribeWebcam(WebcamPopup pPopup)
	{
		// The sprite part gives the texture size and the picture's width, or "none".
		Sprite lSprite = pPopup.PanoImg.sprite;
		return string.Format("{0} | active {1} | picture {2} | stream {3} | sprite {4} | player {5}",
			pPopup.transform.Find("Title").GetComponent<Text>().text, pPopup.gameObject.activeSelf,
			pPopup.PanoImg.enabled ? "shown" : "hidden", pPopup.m_CanvasScreen.enabled ? "shown" : "hidden",
			lSprite == null ? "none" : lSprite.texture.width + "x" + lSprite.texture.height + ", width " + pPopup.PanoImg.rectTransform.sizeDelta.x,
			pPopup.IsPlaying ? "playing" : "stopped");
	}

	#endregion
}
