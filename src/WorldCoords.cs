/// <summary>
/// A position in map metres.
/// </summary>
public class WorldCoords
{
	public double x;
	public double y;

	public WorldCoords(double pX, double pY)
	{
		x = pX;
		y = pY;
	}
}
