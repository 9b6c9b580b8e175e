using SimpleJSON;

/// <summary>
/// One entry of the menus' data: its id, name, content and map object, under its parent entry.
/// </summary>
public class DataNode
{
	public string Id { get; set; }
	public string Name { get; set; }
	public JSONNode ContentNode { get; set; }
	public object MapObject { get; set; }
	public DataNode Parent { get; set; }
}
