/// <summary>
/// Content keys of the point-of-interest tile.
/// </summary>
public class DptFicheListItemData : InfosEnum
{
	/// <summary>
	/// Data keys name fields of a node's content, not entries of the style file.
	/// </summary>
	public override EnumerationType GetEnumType() { return EnumerationType.Data; }
	public override string GetRefClassName() { return "DptFicheListItem"; }
	public override MenuType GetMenuType() { return MenuType.MenuItem; }
    /// <summary>
    /// Every key here belongs to the Departemental template and has no default value, because the
    /// constructor passes none.
    /// </summary>
    public DptFicheListItemData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental) { }

	/// <summary>
	/// The first argument is the key's Value, the name looked up in the content; the last is the
	/// editor description.
	/// </summary>
	public static DptFicheListItemData City = new DptFicheListItemData("city", InfosType.String, "Commune");
	public static DptFicheListItemData Images = new DptFicheListItemData("images", InfosType.Image, "Images de la fiche");
	public static DptFicheListItemData Medias = new DptFicheListItemData("medias", InfosType.String, "Médias de la fiche");
	public static DptFicheListItemData Medias_URL = new DptFicheListItemData("url", InfosType.String, "Adresse d'un média");
}
