using UnityEngine;

/// <summary>
/// One quad of the map's grid, lying flat and facing up.
/// </summary>
public class Tile
{
	public GameObject go;
	public Transform transform;

	/// <summary>
	/// The quad is placed at world (x, 0, y). Map2DViewer then moves it under its grid, which
	/// stands at the world origin at that time, keeping world positions: its grid coordinates are
	/// (x, y).
	/// </summary>
	public Tile(Transform pParent, int pX, int pY, string pTag)
	{
		go = GameObject.CreatePrimitive(PrimitiveType.Quad);
		go.name = pTag;
		transform = go.transform;
		transform.SetParent(pParent);
		transform.position = new Vector3(pX, 0, pY);
		transform.localEulerAngles = new Vector3(90, 0, 0);
	}

	public Vector2 GetGridCoords()
	{
		return new Vector2(transform.localPosition.x, transform.localPosition.z);
	}
}
