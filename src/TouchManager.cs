using UnityEngine;

/// <summary>
/// Reads the fingers each frame: their centroid on screen, its move since the last frame, and the
/// change of their spread.
/// </summary>
public class TouchManager : MonoBehaviour
{
	public static TouchManager Instance;

	/// <summary>
	/// Starts at the screen's centre and keeps its last value while no finger touches.
	/// </summary>
	public Vector2 touchesCentroidPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
	/// <summary>
	/// Zero when the number of fingers changed since the last frame.
	/// </summary>
	public Vector2 touchesCentroidDeltaPos;
	/// <summary>
	/// Change of the mean finger distance to the centroid; zero below two fingers or when their
	/// number changed.
	/// </summary>
	public float grabDeltaRadius;

	private int mLastTouchCount;
	private float mLastRadius;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		int lCount = Input.touchCount;
		Vector2 lCentroid = touchesCentroidPos;
		float lRadius = 0;

		if (lCount > 0)
		{
			lCentroid = Vector2.zero;
			for (int i = 0; i < lCount; i++)
			{
				lCentroid += Input.GetTouch(i).position;
			}
			lCentroid /= lCount;
		}
		if (lCount >= 2)
		{
			for (int i = 0; i < lCount; i++)
			{
				lRadius += (Input.GetTouch(i).position - lCentroid).magnitude;
			}
			lRadius /= lCount;
		}

		bool lSameCount = lCount == mLastTouchCount;
		touchesCentroidDeltaPos = lSameCount ? lCentroid - touchesCentroidPos : Vector2.zero;
		grabDeltaRadius = lSameCount && lCount >= 2 ? lRadius - mLastRadius : 0;

		touchesCentroidPos = lCentroid;
		mLastTouchCount = lCount;
		mLastRadius = lRadius;
	}
}
