/// <summary>
/// Style keys of the video popup.
/// </summary>
public class VideoPopupStyle : InfosEnum
{
	/// <summary>
	/// Style keys, the counterpart of VideoPopupData for VideoPopup.
	/// </summary>
	public override EnumerationType GetEnumType() { return EnumerationType.Style; }
	public override string GetRefClassName() { return "VideoPopup"; }
	public override MenuType GetMenuType() { return MenuType.Popup; }
    /// <summary>
    /// Every key uses Template.Jalrobex.
    /// </summary>
    public VideoPopupStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex) { }

	/// <summary>
	/// Names carry a VideoPopup_ prefix, unlike the data key video; description: position of the
	/// video.
	/// </summary>
	public static VideoPopupStyle Position = new VideoPopupStyle("VideoPopup_position", InfosType.Vec2, "Position de la vidéo");
	/// <summary>
	/// Description: size of the video.
	/// </summary>
	public static VideoPopupStyle Size = new VideoPopupStyle("VideoPopup_size", InfosType.Vec2, "Taille de la vidéo");
}
