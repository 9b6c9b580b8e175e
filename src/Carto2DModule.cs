using UnityEngine;

/// <summary>
/// The 2D map module: keeps the map's layers on its grid.
/// </summary>
public class Carto2DModule : MonoBehaviour
{
	public GPSCoords ymPosGPS;

	void Awake()
	{
		ymPosGPS = Config.Other.TabCoord;
	}

	/// <summary>
	/// Puts the POI and track layers under the map's grid at local zero, and the you-are-here
	/// marker under the grid, so that they move with the map.
	/// </summary>
	public void SnapPoiAndTracks()
	{
		Transform lGrid = FindObjectOfType<Map2DViewer>().grid;

		foreach (Transform lLayer in new[] { FindObjectOfType<POIModule>().transform, FindObjectOfType<TrackModule>().transform })
		{
			lLayer.SetParent(lGrid);
			lLayer.localPosition = Vector3.zero;
		}
		FindObjectOfType<YouAreHerePOI>().transform.SetParent(lGrid);
	}
}
