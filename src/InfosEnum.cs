/// <summary>
/// Base of the style and data keys: each key has a name, the kind of value it holds, an editor
/// description, the template it belongs to and an optional default value.
/// </summary>
public abstract class InfosEnum
{
	public enum EnumerationType { Style, Data }
	public enum MenuType { Menu, MenuItem, Popup }
	public enum InfosType { String, Color, Image, Vec2 }
	public enum Template { Departemental, Jalrobex }

	/// <summary>
	/// The key's name, as it stands in the style file or in a node's content.
	/// </summary>
	public string Value { get; private set; }
	public InfosType Type { get; private set; }
	public string Description { get; private set; }
	public Template TemplateType { get; private set; }
	public object DefaultValue { get; private set; }

	protected InfosEnum(string name, InfosType type, string desc, Template template, object defaultValue = null)
	{
		Value = name;
		Type = type;
		Description = desc;
		TemplateType = template;
		DefaultValue = defaultValue;
	}

	public abstract EnumerationType GetEnumType();
	public abstract string GetRefClassName();
	public abstract MenuType GetMenuType();
}
