using SimpleJSON;

public static class LanguageManager
{
	/// <summary>
	/// The text of the key in StreamingAssets/config/language.json; the key itself when missing.
	/// </summary>
	public static string GetValue(string pKey)
	{
		JSONNode lValue = Config.ReadConfigFile("language.json")[pKey];
		if (lValue == null)
		{
			return pKey;
		}
		return lValue;
	}
}
