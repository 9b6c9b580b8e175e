/*
 * Converts this object's own local motion into map commands each frame. Its XZ change times
 * panFactor becomes a negated moveCmd, and its height change times zoomFactor becomes zoomCmd, so
 * raising the object enlarges the map's ortho size. Commands are relative to the previous frame.
 */
using UnityEngine;

public class MapDriverCartoCentric : MonoBehaviour
{
	private float lastAlt;
	private float currentAlt;
	public float panFactor = 1;//1 = 1px on device (probably) moved on map=1 px device
	public float zoomFactor = 1;//1 = 1px altered on map

	private Vector2 lastPos;
	private Vector2 currentPos;

	public Map2DViewer map;

	/// <summary>
	/// Seeding both the last and current values from the starting position makes the first Update
	/// produce zero commands.
	/// </summary>
	void Start() {
		Vector3 pos = this.transform.localPosition;

		this.currentPos = new Vector2(pos.x, pos.z);
		this.lastPos = this.currentPos;

		this.currentAlt = pos.y;
		this.lastAlt = this.currentAlt;
	}

	void Update ()
	{
		Vector3 pos = this.transform.localPosition;

		this.lastPos = this.currentPos;
		this.currentPos = new Vector2(pos.x, pos.z);

		this.lastAlt = this.currentAlt;
		this.currentAlt = pos.y;
		
		Vector2 moveCmd = (this.currentPos - this.lastPos) * this.panFactor;
		float zoomCmd = (this.currentAlt - this.lastAlt) * this.zoomFactor;

		if (this.map != null) {
			this.map.zoomCmd = zoomCmd;
			this.map.moveCmd = -moveCmd;
		}
	}
}
