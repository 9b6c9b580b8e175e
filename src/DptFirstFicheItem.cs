/*
 * Defines the style keys and the tile for DptFirstFicheItem under the Departemental template. Init
 * sets the name, the background colour, the icon and the background texture from the Style, and
 * records the prefab offsets of the background wrapper. Resize picks one of five icon and title
 * layouts from the target size and animates them as one group. It then fits the background texture
 * to its wrapper, or makes it transparent when there is none. OnClose destroys the tile's
 * GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each static instance pairs a key name with its type and a description, and the Style getters in
/// Init take them as arguments.
/// </summary>
public class DptFirstFicheItemStyle : InfosEnum
{
	public override EnumerationType GetEnumType() { return EnumerationType.Style; }
	public override string GetRefClassName() { return "DptFirstFicheItem"; }
	public override MenuType GetMenuType() { return MenuType.MenuItem; }
    public DptFirstFicheItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental) { }

	//déclaration des styles à partir des constructeurs ci-dessus
	public static DptFirstFicheItemStyle bgColor = new DptFirstFicheItemStyle("DptFirstFicheItem_backColor", InfosType.Color, "Couleur de fond de tuile");
	public static DptFirstFicheItemStyle bgImage = new DptFirstFicheItemStyle("DptFirstFicheItem_backImage", InfosType.Image, "Image de fond en supperposition de la couleur de fond, elle sera retailler pour remplir complétement le bloc en conservant le ratio");
	public static DptFirstFicheItemStyle icon = new DptFirstFicheItemStyle("DptFirstFicheItem_icon", InfosType.Image, "(85x85) Icone affichée dans la tuile");
}

public class DptFirstFicheItem : MonoBehaviour, IMenu<DptFirstFicheItemStyle, DptMenuListItemData>, IResizable
{
	#region Implement Iswithcable
	public RectTransform RectTr { get; set; }
	public DataNode CurrentData { get; set; }
	public bool IsSelected { get; set; }

	public bool IsPopup => false;

	public void Init( DataNode pDesc, Transform pParent, Style pStyle )
	{
		RectTr = GetComponent<RectTransform>();
		CurrentData = pDesc;
		RectTr.SetParent(pParent);

		RectTr.Find("Text").GetComponent<Text>().text = CurrentData.Name;
		RectTr.GetComponent<Image>().color = pStyle.GetColor(DptFirstFicheItemStyle.bgColor);
		RectTr.Find("Image").GetComponent<Image>().sprite = pStyle.GetSprite(DptFirstFicheItemStyle.icon);

		// The copies taken next are the only record of the prefab margins once a 420 × 240 layout
		// has zeroed them.
		bgWrapper = RectTr.Find("RawImageWrapper") as RectTransform;
		bgWrapperOffsetMin = bgWrapper.offsetMin;
		bgWrapperOffsetMax = bgWrapper.offsetMax;
		background = bgWrapper.GetComponentInChildren<RawImage>();
		background.texture = pStyle.GetTexture2D(DptFirstFicheItemStyle.bgImage, FilterMode.Trilinear, TextureWrapMode.Repeat);

		Style.ApplyOnText( "FirstItem", RectTr.Find("Text").GetComponent<Text>() );
	}

	public IEnumerator OnOpen( )
	{
		yield break;
	}

	public IEnumerator OnClose( )
	{
		try
		{
			Destroy(gameObject);
		}
		catch { }
		yield break;
	}

	public void Select( DataNode pNode )
	{

	}

	public void Deselect( DataNode pNode )
	{
	}

	private RectTransform bgWrapper;
	// The wrapper's margins from the prefab, put back by every layout but 420 × 240.
	private Vector2 bgWrapperOffsetMin;
	private Vector2 bgWrapperOffsetMax;
	private RawImage background;

	/// <summary>
	/// Starts from the default layout, a 170-scaled icon above a 170 × 68 title, and overrides it
	/// only on exact matches. Only the 134 height test is multiplied by ScreenScale: at ScreenScale
	/// 1.5 it needs a height of 201. The other three tests compare raw sizes such as 410 × 350.
	/// </summary>
	public IEnumerator Resize(Vector2 targetSize, float animDuration)
	{
		Vector2 imageSize = new Vector2(170, 170) * DepartementalMenuManager.ScreenScale;
		Vector2 imagePos = new Vector2(0, 033) * DepartementalMenuManager.ScreenScale;
		Vector2 textSize = new Vector2(170, 068) * DepartementalMenuManager.ScreenScale;
		Vector2 textPos = new Vector2(0, -100) * DepartementalMenuManager.ScreenScale;
		// Restoring the offsets on every call undoes an earlier 420 × 240 layout.
		bgWrapper.offsetMin = bgWrapperOffsetMin;
		bgWrapper.offsetMax = bgWrapperOffsetMax;
		
		if (targetSize.y ==  134 * DepartementalMenuManager.ScreenScale)
		{
			// Compact row: an 85-scaled icon at x = -70, with the title to its right at x = 53.
			imageSize = new Vector2(85, 85) * DepartementalMenuManager.ScreenScale;
			imagePos = new Vector2(-70, 0) * DepartementalMenuManager.ScreenScale;
			textSize = new Vector2(150, 085) * DepartementalMenuManager.ScreenScale;
			textPos = new Vector2(53, 0) * DepartementalMenuManager.ScreenScale;
		}
		else if(targetSize.x == 410 && targetSize.y == 350)
		{
			imageSize = new Vector2(060, 060) * DepartementalMenuManager.ScreenScale;
			imagePos = new Vector2(0, 030) * DepartementalMenuManager.ScreenScale;
			textSize = new Vector2(400, 085) * DepartementalMenuManager.ScreenScale;
			textPos = new Vector2(0, -060) * DepartementalMenuManager.ScreenScale;
		}
		else if(targetSize.x == 266 && targetSize.y == 350)
		{
			imageSize = new Vector2(060, 060) * DepartementalMenuManager.ScreenScale;
			imagePos = new Vector2(0, 030) * DepartementalMenuManager.ScreenScale;
			textSize = new Vector2(200, 100) * DepartementalMenuManager.ScreenScale;
			textPos = new Vector2(0, -080) * DepartementalMenuManager.ScreenScale;
		}
		else if (targetSize.x == 420 && targetSize.y == 240)
		{
			imageSize = new Vector2(060, 060) * DepartementalMenuManager.ScreenScale;
			imagePos = new Vector2(0, 030) * DepartementalMenuManager.ScreenScale;
			textSize = new Vector2(400, 085) * DepartementalMenuManager.ScreenScale;
			textPos = new Vector2(0, -050) * DepartementalMenuManager.ScreenScale;
			// With zero offsets the wrapper spans its anchors exactly in this layout.
			bgWrapper.offsetMax = bgWrapper.offsetMin = Vector2.zero;
		}

		RectTransform image = RectTr.Find("Image").GetComponent<RectTransform>();
		RectTransform text = RectTr.Find("Text").GetComponent<RectTransform>();

		UIAnim_Group group = new UIAnim_Group();

		group.AddAnimation(new UIAnim_ChangeSize(animDuration, image, imageSize));
		group.AddAnimation(new UIAnim_GoToPosition(animDuration, image, imagePos));
		group.AddAnimation(new UIAnim_ChangeSize(animDuration, text, textSize));
		group.AddAnimation(new UIAnim_GoToPosition(animDuration, text, textPos));

		// The fit waits for the animation, so it measures the final wrapper.
		yield return group.DoAnimation();

		if (background.texture != null)
		{
			Utils.FitRectTr(background, bgWrapper);
		}
		else
		{
			// With no texture the RawImage turns fully transparent, leaving only the tile's Image
			// colour.
			background.color = new Color(0, 0, 0, 0);
		}
	}

	#endregion
}
