/// <summary>
/// Style keys of the departemental menu, shared by its items.
/// </summary>
public class DptMenuStyle : InfosEnum
{
	/// <summary>
	/// Marked Menu-level rather than MenuItem, since its keys serve the whole menu.
	/// </summary>
	public override EnumerationType GetEnumType() { return EnumerationType.Style; }
	public override string GetRefClassName() { return "DptMenu"; }
	public override MenuType GetMenuType() { return MenuType.Menu; }
    public DptMenuStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental) { }

	/// <summary>
	/// Looked up under the DptMenu_ prefixed names; a missing colour comes out white.
	/// </summary>
	public static DptMenuStyle mainColor = new DptMenuStyle("DptMenu_mainColor", InfosType.Color, "Couleur principale");
	public static DptMenuStyle secondaryColor = new DptMenuStyle("DptMenu_secondaryColor", InfosType.Color, "Couleur secondaire");
}
