using UnityEngine;

public class MapDriver : MonoBehaviour
{
	public Map2DViewer map;

	void Update ()
	{
		TouchManager tmng = TouchManager.Instance;

		map.touchesCentroidPos = tmng.touchesCentroidPos;

		map.moveCmd = tmng.touchesCentroidDeltaPos * PXCM2TESTS;
		// The negative factor makes a growing grab radius shrink the ortho size, which the viewer
		// reads as zooming in.
		map.zoomCmd = tmng.grabDeltaRadius * ZOOM2TESTS;
	}

	private const float PXCM2TESTS = 0.002f;
	private const float ZOOM2TESTS = -0.001f;
}
