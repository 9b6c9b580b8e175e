using UnityEngine;

/// <summary>
/// The application's root object: its main canvas, and its modules found in the scene.
/// </summary>
public class BaseApplication : MonoBehaviour
{
	private static BaseApplication mInstance;

	public Canvas MainCanvas;

	void Awake()
	{
		mInstance = this;
	}

	public static BaseApplication GetInstance()
	{
		return mInstance;
	}

	/// <summary>
	/// False when the scene has no such module.
	/// </summary>
	public static bool GetModule<T>(out T pModule) where T : MonoBehaviour
	{
		pModule = FindObjectOfType<T>();
		return pModule != null;
	}
}
