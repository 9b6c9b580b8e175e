using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Settings read from the JSON files of StreamingAssets/config.
/// </summary>
public class Config
{
	public class Other
	{
		/// <summary>
		/// The table's position, "Other": { "TabCoord": [x, y] } in config.json.
		/// </summary>
		public static GPSCoords TabCoord
		{
			get
			{
				JSONNode lCoord = ReadConfigFile("config.json")["Other"]["TabCoord"];
				return new GPSCoords(lCoord[0].AsDouble, lCoord[1].AsDouble);
			}
		}
	}

	public static JSONNode ReadConfigFile(string pFileName)
	{
		return JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config", pFileName)));
	}
}
