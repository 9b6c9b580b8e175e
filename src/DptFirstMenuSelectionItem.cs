/*
 * Shows one entry of a selection menu. Init writes the node name and tints the Image with the main
 * colour for the node whose Id is "departement" or for a point at Config.Other.TabCoord; any other
 * node gets the secondary colour. The style and data classes declare no keys. OnClose destroys the
 * GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DptFirstMenuSelectionItemStyle : InfosEnum
{
	public override EnumerationType GetEnumType() { return EnumerationType.Style; }
	public override string GetRefClassName() { return "DptFirstMenuSelectionItem"; }
	public override MenuType GetMenuType() { return MenuType.MenuItem; }
    public DptFirstMenuSelectionItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental) { }
}

public class DptFirstMenuSelectionItemData : InfosEnum
{
	public override EnumerationType GetEnumType() { return EnumerationType.Data; }
	public override string GetRefClassName() { return "DptFirstMenuSelectionItem"; }
	public override MenuType GetMenuType() { return MenuType.MenuItem; }
    public DptFirstMenuSelectionItemData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental) { }
}

public class DptFirstMenuSelectionItem : MonoBehaviour, IMenu<DptFirstMenuSelectionItemStyle, DptFirstMenuSelectionItemData>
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

		RectTr.Find("Text").GetComponent<Text>().text = pDesc.Name;

		if(pDesc.Id == "departement" || IsLocal())
			RectTr.Find("Image").GetComponent<Image>().color = pStyle.GetColor(DptMenuStyle.mainColor);
		else
			RectTr.Find("Image").GetComponent<Image>().color = pStyle.GetColor(DptMenuStyle.secondaryColor);
	}

	/// <summary>
	/// True only when the map object is a Point whose GPS coordinate, as a Vector2, equals
	/// TabCoord. Unity's Vector2 == compares within a tiny tolerance, so nearly equal floats also
	/// match.
	/// </summary>
	private bool IsLocal()
	{
		if (CurrentData.MapObject is Point)
		{
			return ((Point)CurrentData.MapObject).GPSCoord.ToVector2() == Config.Other.TabCoord.ToVector2();
		}

		return false;
	}
	
	public IEnumerator OnOpen( )
	{
		yield break;
	}

	public IEnumerator OnClose( )
	{
		try
		{
			// Destroying the object ends the item; exceptions from Destroy are swallowed so the
			// coroutine still completes.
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

	#endregion
}
