using System.Collections;
using UnityEngine;

/// <summary>
/// A menu, menu item or popup, with its style and data key types.
/// </summary>
public interface IMenu<TStyle, TData> where TStyle : InfosEnum where TData : InfosEnum
{
	RectTransform RectTr { get; set; }
	DataNode CurrentData { get; set; }
	bool IsSelected { get; set; }
	bool IsPopup { get; }

	void Init(DataNode pDesc, Transform pParent, Style pStyle);
	IEnumerator OnOpen();
	IEnumerator OnClose();
	void Select(DataNode pNode);
	void Deselect(DataNode pNode);
}
