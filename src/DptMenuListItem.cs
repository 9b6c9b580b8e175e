/*
 * Declares the style and data key classes for DptMenuListItem under the Departemental template.
 * There are three style keys (background colour, background image, an 85 × 85 icon) and a data
 * class with no keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class DptMenuListItemStyle : InfosEnum
{
	public override InfosEnum.EnumerationType GetEnumType() { return InfosEnum.EnumerationType.Style; }
	public override string GetRefClassName() { return "DptMenuListItem"; }
	public override InfosEnum.MenuType GetMenuType() { return InfosEnum.MenuType.MenuItem; }
    public DptMenuListItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental) { }

	//déclaration des styles à partir des constructeurs ci-dessus
	public static DptMenuListItemStyle bgColor = new DptMenuListItemStyle("DptMenuListItem_backColor", InfosType.Color, "Couleur de fond de tuile");
	public static DptMenuListItemStyle bgImage = new DptMenuListItemStyle("DptMenuListItem_backImage", InfosType.Image, "Image de fond en supperposition de la couleur de fond, elle sera retailler pour remplir complétement le bloc en conservant le ratio");
	public static DptMenuListItemStyle icon = new DptMenuListItemStyle("DptMenuListItem_icon", InfosType.Image, "(85x85) Icone affichée dans la tuile");
}

/// <summary>
/// DptFirstFicheItem also uses this class as its data type parameter, so it shares this empty data
/// key set.
/// </summary>
public class DptMenuListItemData : InfosEnum
{
	public override EnumerationType GetEnumType() { return EnumerationType.Data; }
	public override string GetRefClassName() { return "DptMenuListItem"; }
	public override MenuType GetMenuType() { return MenuType.MenuItem; }
    public DptMenuListItemData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental) { }
}
