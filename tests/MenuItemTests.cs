/*
 * Checks what menu items show after Init and Resize (texts, colours, sprites, sizes and positions
 * on their child objects) and the Style lookups behind them. Items are built through Program from
 * DataNodes whose parents stand for the menu tree, using the files the scene setup writes. Resize
 * runs with a zero duration, so its layout is asserted without running frames. Only the
 * thumbnail's loading, fade and release advance the frame loop.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuItemTests : SceneTest
{
	/// <summary>
	/// The application is built first so the item can be parented under its main canvas. A null
	/// pStyle loads the style file that the setup wrote.
	/// </summary>
	private DptFicheListItem FicheListItem(DataNode pNode, Style pStyle = null)
	{
		BaseApplication lApplication = Program.BuildApplication();
		DptFicheListItem lItem = Program.BuildFicheListItem();
		lItem.Init(pNode, lApplication.MainCanvas.transform, pStyle ?? Program.LoadStyle());
		return lItem;
	}

	private static T Child<T>(MonoBehaviour pItem, string pPath)
	{
		return pItem.transform.Find(pPath).GetComponent<T>();
	}

	[Fact]
	public void PoiTileShowsItsEntryFadesItsThumbnailInAndFreesItOnClose()
	{
		Write("medias/thumbnails/photo.jpg", Png(4, 2));
		DataNode lRoot = Node("root", "{ \"availability\": {} }");
		// photo.jpg is the only thumbnail file written here, and it is the one that loads, four
		// pixels wide.
		DptFicheListItem lItem = FicheListItem(Node("poi", "{ \"city\": \"Lyon\", \"images\": [\"film.mp4\"], \"medias\": [{ \"url\": \"film.avi\" }, { \"url\": \"photo.jpg\" }]," +
			" \"availability\": { \"" + Today + "\": \"Open\" } }", lRoot));
		RawImage lImage = Child<RawImage>(lItem, "WhiteBackground/MediaMask/Image");

		// The expected colours match the setup's style files: a red title, a blue pin and a cyan
		// tag for an open entry.
		Assert.Equal("poi", Child<Text>(lItem, "Text").text);
		Assert.Equal(Red, Child<Text>(lItem, "Text").color);
		Assert.Equal("Lyon", Child<Text>(lItem, "City").text);
		Assert.Equal(Blue, Child<Image>(lItem, "PinSquare").color);
		Assert.Equal("Ouvert", Child<Text>(lItem, "Dispo/Image/Text").text);
		Assert.Equal(Cyan, Child<Image>(lItem, "Dispo/Image").color);
		Assert.True(lItem.transform.Find("Dispo").gameObject.activeSelf);

		// After three frames the texture is loaded but still fading in; twenty more frames bring
		// it to opaque white.
		Engine.Frames(3);
		Texture lTexture = lImage.texture;
		Assert.Equal(4, lTexture.width);
		Assert.InRange(lImage.color.a, 0.01f, 0.99f);
		Engine.Frames(20);
		Assert.Equal(Color.white, lImage.color);

		// Scaling the height by ScreenScale gives the large layout, where the pin fills the
		// 215x210 tile. A 100-high tile gets the small layout: a 48 px pin, a hidden white
		// background and a circle in the open colour.
		lItem.StartCoroutine(lItem.Resize(new Vector2(215, 210 * DepartementalMenuManager.ScreenScale), 0));
		Assert.Equal(new Vector2(215, 210), ((RectTransform)lItem.transform.Find("PinSquare")).sizeDelta);
		Assert.Equal(1, lItem.transform.Find("City").GetComponent<CanvasGroup>().alpha);
		lItem.StartCoroutine(lItem.Resize(new Vector2(215, 100), 0));
		Assert.Equal(new Vector2(48, 48), ((RectTransform)lItem.transform.Find("PinSquare")).sizeDelta);
		Assert.Equal(new Vector2(-83, 0), ((RectTransform)lItem.transform.Find("PinSquare")).anchoredPosition);
		Assert.Equal(0, lItem.transform.Find("WhiteBackground").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(Cyan, Child<Image>(lItem, "PinSquare/Circle").color);

		// OnClose releases the thumbnail, and one frame later the texture tests as destroyed.
		lItem.StartCoroutine(lItem.OnClose());
		Engine.Frame();
		Assert.False(lTexture);

		// With the availability module inactive, resizing still reaches the small layout.
		Object.FindObjectOfType<AvailablityModule>().gameObject.SetActive(false);
		lItem.StartCoroutine(lItem.Resize(new Vector2(215, 210 * DepartementalMenuManager.ScreenScale), 0));
		lItem.StartCoroutine(lItem.Resize(new Vector2(215, 100), 0));
		Assert.Equal(new Vector2(48, 48), ((RectTransform)lItem.transform.Find("PinSquare")).sizeDelta);
	}

	/// <summary>
	/// An open or closed entry for another date still shows the tag, with '-'. Unknown or missing
	/// availability hides it, and a root without availability hides it even for an open entry.
	/// </summary>
	[Theory]
	[InlineData("{ \"TODAY\": \"Open\" }", true, true, "Ouvert")]
	[InlineData("{ \"TODAY\": \"Close\" }", true, true, "Fermé")]
	[InlineData("{ \"TODAY\": \"Unknown\" }", true, false, "Non renseigné")]
	[InlineData("{ \"2000-01-01\": \"Open\" }", true, true, "-")]
	[InlineData(null, true, false, "Non renseigné")]
	[InlineData("{ \"TODAY\": \"Open\" }", false, false, "Ouvert")]
	public void AvailabilityTagShowsTodaysStatusOnlyWhenTheRootHasAvailability(string pAvailability, bool pRootHasAvailability, bool pShown, string pText)
	{
		DataNode lRoot = Node("root", pRootHasAvailability ? "{ \"availability\": {} }" : "{}");
		// TODAY becomes the current date so the entry counts as today's; a null case leaves the
		// availability key out.
		string lContent = pAvailability == null ? "{}" : "{ \"availability\": " + pAvailability.Replace("TODAY", Today) + " }";
		// The root sits two levels up, so the item looks past its direct parent for the
		// availability key.
		DptFicheListItem lItem = FicheListItem(Node("poi", lContent, Node("menu", "{}", lRoot)));

		Assert.Equal(pShown, lItem.transform.Find("Dispo").gameObject.activeSelf);
		Assert.Equal(pText, Child<Text>(lItem, "Dispo/Image/Text").text);
	}

	[Fact]
	public void PoiTileWithoutThumbnailOrReadableCityShowsNoImageAndLogs()
	{
		BaseApplication lApplication = Program.BuildApplication();
		DptFicheListItem lItem = Program.BuildFicheListItem();
		// The city is preset so the test can show that a numeric city leaves it untouched and logs
		// an error naming the city.
		Child<Text>(lItem, "City").text = "before";
		lItem.Init(Node("poi", "{ \"city\": 75, \"images\": [\"photo.jpg\"] }"), lApplication.MainCanvas.transform, Program.LoadStyle());

		Assert.Equal("before", Child<Text>(lItem, "City").text);
		Assert.Contains(mErrors, e => e.Contains("city"));
		// photo.jpg isn't written in this test, so the 3x3 image from the style's noImage is used,
		// and it is set at once, without frames.
		Assert.Equal(3, Child<RawImage>(lItem, "WhiteBackground/MediaMask/Image").texture.width);
	}

	[Fact]
	public void LeadingTileShowsStyleAndFitsOrHidesItsBackground()
	{
		BaseApplication lApplication = Program.BuildApplication();
		DptFirstFicheItem lItem = Program.BuildFirstFicheItem();
		lItem.Init(Node("Musées", "{}"), lApplication.MainCanvas.transform, Program.LoadStyle());
		RawImage lBackground = Child<RawImage>(lItem, "RawImageWrapper/RawImage");

		Assert.Equal("Musées", Child<Text>(lItem, "Text").text);
		Assert.Equal(Green, Child<Text>(lItem, "Text").color);
		Assert.Equal(Yellow, lItem.GetComponent<Image>().color);
		// The icon sprite is the 5x5 images/icon.png.
		Assert.Equal(5, Child<Image>(lItem, "Image").sprite.rect.width);
		// With a duration of 0, the new layout is already in place when StartCoroutine returns,
		// and the asserts rely on that.
		lItem.StartCoroutine(lItem.Resize(new Vector2(420, 240), 0));
		Assert.Equal(new Vector2(400, 85), ((RectTransform)lItem.transform.Find("Text")).sizeDelta);
		Assert.Equal(new Vector2(0, -50), ((RectTransform)lItem.transform.Find("Text")).anchoredPosition);
		Assert.Equal(Vector2.zero, ((RectTransform)lItem.transform.Find("RawImageWrapper")).sizeDelta);
		Assert.Equal(Color.white, lBackground.color);

		DptFirstFicheItem lBare = Program.BuildFirstFicheItem();
		// An empty style has no background image, so the background stays fully transparent.
		lBare.Init(Node("Parcs", "{}"), lApplication.MainCanvas.transform, new Style(JSON.Parse("{}")));
		lBare.StartCoroutine(lBare.Resize(new Vector2(420, 240), 0));
		Assert.Equal(0, Child<RawImage>(lBare, "RawImageWrapper/RawImage").color.a);
	}

	/// <summary>
	/// Only these exact sizes are matched. 410x349 is one pixel short of 410x350 and gets the 170
	/// px icon layout. 266x350 places the image like 410x350 but narrows the text and lowers it.
	/// </summary>
	[Theory]
	[InlineData(200, 134, 85, -70, 0, 150, 53, 0)]
	[InlineData(410, 350, 60, 0, 30, 400, 0, -60)]
	[InlineData(266, 350, 60, 0, 30, 200, 0, -80)]
	[InlineData(410, 349, 170, 0, 33, 170, 0, -100)]
	public void LeadingTileLayoutIsPickedByExactSize(float pWidth, float pHeight, float pImageSize, float pImageX, float pImageY, float pTextWidth, float pTextX, float pTextY)
	{
		DptFirstFicheItem lItem = Program.BuildFirstFicheItem();
		// A null parent is accepted, because the layout depends only on the size given to Resize.
		lItem.Init(Node("Musées", "{}"), null, Program.LoadStyle());
		lItem.StartCoroutine(lItem.Resize(new Vector2(pWidth, pHeight), 0));

		RectTransform lImage = (RectTransform)lItem.transform.Find("Image");
		RectTransform lText = (RectTransform)lItem.transform.Find("Text");
		Assert.Equal(new Vector2(pImageSize, pImageSize), lImage.sizeDelta);
		Assert.Equal(new Vector2(pImageX, pImageY), lImage.anchoredPosition);
		Assert.Equal(pTextWidth, lText.sizeDelta.x);
		Assert.Equal(new Vector2(pTextX, pTextY), lText.anchoredPosition);
	}

	[Fact]
	public void SelectionButtonUsesMainColourForDepartementAndTable()
	{
		// table's point is the config's TabCoord; other's is 100 m north of it.
		Color[] lColours = new[] { Node("departement", "{}"), new DataNode { Id = "table", MapObject = new Point(new GPSCoords(612500, 6212500)) },
			new DataNode { Id = "other", MapObject = new Point(new GPSCoords(612500, 6212600)) }, Node("menu", "{}") }
			.Select(n =>
			{
				DptFirstMenuSelectionItem lItem = Program.BuildSelectionItem();
				lItem.Init(n, null, Program.LoadStyle());
				return Child<Image>(lItem, "Image").color;
			}).ToArray();

		// The departement node and the point on TabCoord take the main colour; the point off
		// TabCoord and the plain menu take the secondary colour.
		Assert.Equal(new[] { Red, Red, Green, Green }, lColours);
	}

	[Fact]
	public void StyleReadsItsValuesAndFallsBackOnMissingKeys()
	{
		Style lStyle = new Style(JSON.Parse("{ \"DptMenu_mainColor\": \"#00FF0080\", \"VideoPopup_size\": [1.5, 2], \"DptFicheListItem_noImage\": \"images/gone.png\" }"));
		Text lText = new GameObject("Text", typeof(RectTransform), typeof(Text)).GetComponent<Text>();

		// Eight hex digits carry alpha last, so 80 gives 128/255. A missing colour key falls back
		// to white.
		Assert.Equal(new Color(0, 1, 0, 128 / 255f), lStyle.GetColor(DptMenuStyle.mainColor));
		Assert.Equal(Color.white, lStyle.GetColor(DptMenuStyle.secondaryColor));
		Assert.Equal(new Vector2(1.5f, 2), lStyle.GetVec2(VideoPopupStyle.Size));
		Assert.Equal(Vector2.zero, lStyle.GetVec2(VideoPopupStyle.Position));
		// The named image file doesn't exist, so the lookup returns null, and so does the lookup
		// of the missing icon key.
		Assert.Null(lStyle.GetTexture2D(DptFicheListItemStyle.NoImage, FilterMode.Trilinear, TextureWrapMode.Repeat));
		Assert.Null(lStyle.GetSprite(DptFirstFicheItemStyle.icon));
		lText.fontSize = 10;
		// An unknown style name leaves the text as it was, and a null text is accepted without
		// effect.
		Style.ApplyOnText("Unknown", lText);
		Assert.Equal(10, lText.fontSize);
		Style.ApplyOnText("FirstItem", lText);
		Assert.Equal(28, lText.fontSize);
		Style.ApplyOnText("FirstItem", null);
	}
}
