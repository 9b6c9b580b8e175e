// Stand-in for the Unity engine (not rebuilt): the frame loop that the host (the example, the tests)
// runs in Unity's place, with the messages, coroutines and deferred destroys as Unity makes them,
// and the engine's static services the scripts call (Time, Input, Screen, Application, Debug, Resources).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Not a Unity type: the host's handle on the engine. Frame() runs one frame, Reset() empties the scene.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<Component> sComponents = new List<Component>();
		internal static readonly List<Object> sToDestroy = new List<Object>();
		private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();

		/// <summary>
		/// Start for behaviours not started yet, Update for all, then the coroutines waiting since an
		/// earlier frame, then the destroys asked for during the frame. Time advances by 1/60 s.
		/// </summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			foreach (Behaviour lBehaviour in Running())
			{
				if (!lBehaviour.mStarted && lBehaviour)
				{
					lBehaviour.mStarted = true;
					Send(lBehaviour, "Start");
				}
			}
			foreach (Behaviour lBehaviour in Running())
			{
				if (lBehaviour)
				{
					Send(lBehaviour, "Update");
				}
			}
			foreach (Coroutine lCoroutine in sCoroutines.ToArray())
			{
				if (!lCoroutine.mOwner || !lCoroutine.mOwner.gameObject.activeInHierarchy)
				{
					lCoroutine.mDone = true;
				}
				else if (!lCoroutine.mDone && lCoroutine.mFrame < Time.frameCount && (!(lCoroutine.mWait is Coroutine lWait) || lWait.mDone))
				{
					Step(lCoroutine);
				}
			}
			sCoroutines.RemoveAll(c => c.mDone);
			foreach (Object lObject in sToDestroy.ToArray())
			{
				DestroyNow(lObject);
			}
			sToDestroy.Clear();
		}

		public static void Frames(int pCount)
		{
			for (int i = 0; i < pCount; i++)
			{
				Frame();
			}
		}

		/// <summary>
		/// Destroys every object, drops the coroutines and the touches, and sets the clock back to zero.
		/// </summary>
		public static void Reset()
		{
			foreach (Component lComponent in sComponents.ToArray())
			{
				DestroyNow(lComponent.gameObject);
			}
			sCoroutines.Clear();
			sToDestroy.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			Input.SetTouches();
		}

		private static Behaviour[] Running()
		{
			return sComponents.OfType<Behaviour>().Where(b => b.mAwoken && b.enabled && b.gameObject.activeInHierarchy).ToArray();
		}

		internal static void Awake(Behaviour pBehaviour)
		{
			pBehaviour.mAwoken = true;
			Send(pBehaviour, "Awake");
		}

		internal static void Activate(GameObject pObject)
		{
			foreach (Behaviour lBehaviour in pObject.mComponents.OfType<Behaviour>().Where(b => !b.mAwoken).ToArray())
			{
				Awake(lBehaviour);
			}
			for (int i = 0; i < pObject.transform.childCount; i++)
			{
				if (pObject.transform.GetChild(i).gameObject.activeSelf)
				{
					Activate(pObject.transform.GetChild(i).gameObject);
				}
			}
		}

		/// <summary>
		/// Calls the message by name whatever its visibility; what it throws is logged and the run goes on.
		/// </summary>
		private static void Send(Behaviour pBehaviour, string pMessage)
		{
			MethodInfo lMethod = pBehaviour.GetType().GetMethod(pMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try
			{
				lMethod?.Invoke(pBehaviour, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
		{
			Coroutine lCoroutine = new Coroutine { mOwner = pOwner };
			lCoroutine.mStack.Push(pRoutine);
			Step(lCoroutine);
			if (!lCoroutine.mDone)
			{
				sCoroutines.Add(lCoroutine);
			}
			return lCoroutine;
		}

		internal static void StopCoroutines(MonoBehaviour pOwner)
		{
			foreach (Coroutine lCoroutine in sCoroutines.Where(c => c.mOwner == pOwner))
			{
				lCoroutine.mDone = true;
			}
		}

		/// <summary>
		/// Runs the coroutine to its next yield. A yielded IEnumerator runs nested at once; anything
		/// else (null, WaitForEndOfFrame, a Coroutine to wait for, an AsyncOperation) resumes it in a
		/// later frame.
		/// </summary>
		private static void Step(Coroutine pCoroutine)
		{
			while (!pCoroutine.mDone)
			{
				IEnumerator lTop = pCoroutine.mStack.Peek();
				bool lMoved;
				try
				{
					lMoved = lTop.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					pCoroutine.mDone = true;
					return;
				}
				if (!lMoved)
				{
					pCoroutine.mStack.Pop();
					pCoroutine.mDone = pCoroutine.mStack.Count == 0;
				}
				else if (lTop.Current is IEnumerator lNested)
				{
					pCoroutine.mStack.Push(lNested);
				}
				else
				{
					pCoroutine.mWait = lTop.Current;
					pCoroutine.mFrame = Time.frameCount;
					return;
				}
			}
		}

		internal static void DestroyNow(Object pObject)
		{
			if (!pObject)
			{
				return;
			}
			if (pObject is GameObject lObject)
			{
				while (lObject.transform.childCount > 0)
				{
					DestroyNow(lObject.transform.GetChild(0).gameObject);
				}
				lObject.transform.SetParent(null);
				foreach (Component lComponent in lObject.mComponents.ToArray())
				{
					DestroyNow(lComponent);
				}
			}
			else if (pObject is Component lComponent)
			{
				if (lComponent is Behaviour lBehaviour && lBehaviour.mAwoken)
				{
					Send(lBehaviour, "OnDestroy");
				}
				lComponent.gameObject.mComponents.Remove(lComponent);
				sComponents.Remove(lComponent);
			}
			pObject.mDestroyed = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime => 1f / 60f;
		public static int frameCount { get; internal set; }
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		private static Touch[] sTouches = new Touch[0];

		public static int touchCount => sTouches.Length;

		public static Touch GetTouch(int pIndex)
		{
			return sTouches[pIndex];
		}

		/// <summary>
		/// Not a Unity member: the host sets the fingers of the coming frames.
		/// </summary>
		public static void SetTouches(params Vector2[] pPositions)
		{
			sTouches = pPositions.Select(p => new Touch { position = p }).ToArray();
		}
	}

	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
	}

	public enum RuntimePlatform { LinuxPlayer, Android }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum StackTraceLogType { None, ScriptOnly, Full }

	public static class Application
	{
		private static string sDataPath;

		/// <summary>
		/// The current folder unless the host sets another.
		/// </summary>
		public static string dataPath
		{
			get { return sDataPath ?? Directory.GetCurrentDirectory(); }
			set { sDataPath = value; }
		}

		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		public static void SetStackTraceLogType(LogType pType, StackTraceLogType pStackTraceType) { }

		internal static void Log(string pMessage, string pStackTrace, LogType pType)
		{
			Console.Error.WriteLine(pType + ": " + pMessage);
			logMessageReceived?.Invoke(pMessage, pStackTrace, pType);
		}
	}

	public static class Debug
	{
		public static void Log(object pMessage) => Application.Log(pMessage?.ToString(), "", LogType.Log);
		public static void LogError(object pMessage) => Application.Log(pMessage?.ToString(), "", LogType.Error);
		public static void LogException(Exception pException) => Application.Log(pException.GetType().Name + ": " + pException.Message, pException.StackTrace, LogType.Exception);
	}

	public static class Resources
	{
		/// <summary>
		/// Loads dataPath/Resources/PATH.png as a sprite; null when there is no such file.
		/// </summary>
		public static T Load<T>(string pPath) where T : Object
		{
			string lFile = Path.Combine(Application.dataPath, "Resources", pPath + ".png");
			if (!File.Exists(lFile))
			{
				return null;
			}
			Texture2D lTexture = new Texture2D(2, 2);
			lTexture.LoadImage(File.ReadAllBytes(lFile));
			return Sprite.Create(lTexture, new Rect(0, 0, lTexture.width, lTexture.height), new Vector2(0.5f, 0.5f)) as T;
		}
	}
}
