using UnityEngine;

/// <summary>
/// Where a zoom puts the grid: its local position, its origin tile code and the map metres of its
/// bottom-left corner.
/// </summary>
public struct RequestedTranslation
{
	public Vector3 requestedGridLocalPos;
	public Vector2 gridOrgTileCode;
	public double requestedGridBLCornerWorldXCoords;
	public double requestedGridBLCornerWorldYCoords;

	public RequestedTranslation(Vector3 pGridLocalPos, Vector2 pGridOrgTileCode, double pGridBLCornerWorldXCoords, double pGridBLCornerWorldYCoords)
	{
		requestedGridLocalPos = pGridLocalPos;
		gridOrgTileCode = pGridOrgTileCode;
		requestedGridBLCornerWorldXCoords = pGridBLCornerWorldXCoords;
		requestedGridBLCornerWorldYCoords = pGridBLCornerWorldYCoords;
	}
}
