using UnityEngine;

/// <summary>
/// A position in map metres, x as longitude and y as latitude, as Map2DViewer reads them.
/// </summary>
public class GPSCoords
{
	public double longitude;
	public double latitude;

	public GPSCoords(double pLongitude, double pLatitude)
	{
		longitude = pLongitude;
		latitude = pLatitude;
	}

	public Vector2 ToVector2()
	{
		return new Vector2((float)longitude, (float)latitude);
	}
}
