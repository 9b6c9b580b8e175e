/*
 * Copies the TouchManager centroid, its delta and the grab-radius delta into the map's inputs each
 * frame. A 100-pixel pan gives moveCmd 0.2; a radius growth of 100 gives zoomCmd −0.1, which
 * shrinks the ortho size.
 */
using UnityEngine;

public class MapDriver : MonoBehaviour
{
	public Map2DViewer map;

	void Update ()
	{
		TouchManager tmng = TouchManager.Instance;

		map.touchesCentroidPos = tmng.touchesCentroidPos;

		map.moveCmd = tmng.touchesCentroidDeltaPos * PX_TO_MOVE_CMD;
		map.zoomCmd = tmng.grabDeltaRadius * PX_TO_ZOOM_CMD;
	}

	private const float PX_TO_MOVE_CMD = 0.002f;
	private const float PX_TO_ZOOM_CMD = -0.001f;
}
