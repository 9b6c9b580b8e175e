using UnityEngine;

/// <summary>
/// Runs coroutines for objects that can't run their own, such as inactive ones. Made on first use.
/// </summary>
public class CoroutineObject : MonoBehaviour
{
	private static CoroutineObject mInstance;

	public static CoroutineObject GetInstance()
	{
		if (!mInstance)
		{
			mInstance = new GameObject("CoroutineObject").AddComponent<CoroutineObject>();
		}
		return mInstance;
	}
}
