/// <summary>
/// Style keys of the point-of-interest tile.
/// </summary>
public class DptFicheListItemStyle : InfosEnum
{
	/// <summary>
	/// Style keys name entries of the style file, read through Style.
	/// </summary>
	public override EnumerationType GetEnumType() { return EnumerationType.Style; }
	public override string GetRefClassName() { return "DptFicheListItem"; }
	public override MenuType GetMenuType() { return MenuType.MenuItem; }
    /// <summary>
    /// Each key is tied to the Departemental template and has a null DefaultValue.
    /// </summary>
    public DptFicheListItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental) { }

	/// <summary>
	/// GetColor returns white when the key is missing or isn't a colour, so an unset pin stays
	/// white.
	/// </summary>
	public static DptFicheListItemStyle Color = new DptFicheListItemStyle("DptFicheListItem_color", InfosType.Color, "Couleur du pin");
	/// <summary>
	/// As an Image key, its value is a path relative to StreamingAssets, and Style's texture
	/// getters return null when the key or its file is missing.
	/// </summary>
	public static DptFicheListItemStyle NoImage = new DptFicheListItemStyle("DptFicheListItem_noImage", InfosType.Image, "Image affichée quand la fiche n'a pas d'image");
	/// <summary>
	/// The three tag colours mirror the three values of AvailablityModule.Status.
	/// </summary>
	public static DptFicheListItemStyle ColorOpen = new DptFicheListItemStyle("DptFicheListItem_colorOpen", InfosType.Color, "Couleur du tag ouvert");
	public static DptFicheListItemStyle ColorClose = new DptFicheListItemStyle("DptFicheListItem_colorClose", InfosType.Color, "Couleur du tag fermé");
	public static DptFicheListItemStyle ColorUnknown = new DptFicheListItemStyle("DptFicheListItem_colorUnknown", InfosType.Color, "Couleur du tag non renseigné");
}
