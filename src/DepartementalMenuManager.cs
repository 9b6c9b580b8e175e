using UnityEngine;

public class DepartementalMenuManager
{
	/// <summary>
	/// The menus are laid out for a 1920 pixels wide screen.
	/// </summary>
	public static float ScreenScale => Screen.width / 1920f;
}
