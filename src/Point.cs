/// <summary>
/// Map object of an entry placed at one point.
/// </summary>
public class Point
{
	public GPSCoords GPSCoord;

	public Point(GPSCoords pCoord)
	{
		GPSCoord = pCoord;
	}
}
