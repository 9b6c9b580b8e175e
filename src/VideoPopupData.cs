/// <summary>
/// Content keys of the video popup.
/// </summary>
public class VideoPopupData : InfosEnum
{
	/// <summary>
	/// Data keys, paired with VideoPopupStyle's Style keys for the same VideoPopup class.
	/// </summary>
	public override EnumerationType GetEnumType() { return EnumerationType.Data; }
	public override string GetRefClassName() { return "VideoPopup"; }
	public override MenuType GetMenuType() { return MenuType.Popup; }
    /// <summary>
    /// Fixes Template.Jalrobex for every key of this class.
    /// </summary>
    public VideoPopupData(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex) { }

	/// <summary>
	/// Description: video file, in the media folder.
	/// </summary>
	public static VideoPopupData Video = new VideoPopupData("video", InfosType.String, "Fichier vidéo, dans le dossier des médias");
}
