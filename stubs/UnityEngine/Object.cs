// Stand-in for the Unity engine (not rebuilt): objects, game objects, components and coroutines,
// with only the members the project's scripts call. Engine.cs runs their messages frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		internal bool mDestroyed;

		// As in Unity, a destroyed object compares equal to null and tests false.
		public static implicit operator bool(Object pObject) => !(pObject is null) && !pObject.mDestroyed;
		public static bool operator ==(Object pA, Object pB) => pA ? ReferenceEquals(pA, pB) : !pB;
		public static bool operator !=(Object pA, Object pB) => !(pA == pB);
		public override bool Equals(object pOther) => ReferenceEquals(this, pOther);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Destroyed at the end of the current frame.
		/// </summary>
		public static void Destroy(Object pObject)
		{
			if (pObject)
			{
				Engine.sToDestroy.Add(pObject);
			}
		}

		public static void DestroyImmediate(Object pObject, bool pAllowDestroyingAssets = false)
		{
			Engine.DestroyNow(pObject);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.sComponents.OfType<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);
		}
	}

	public enum PrimitiveType { Quad }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// A RectTransform among the types becomes the object's transform, as in Unity.
		/// </summary>
		public GameObject(string pName, params Type[] pComponents)
		{
			name = pName;
			transform = (Transform)Attach(pComponents.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			foreach (Type lType in pComponents.Where(t => t != typeof(RectTransform)))
			{
				AddComponent(lType);
			}
		}

		public static GameObject CreatePrimitive(PrimitiveType pType)
		{
			return new GameObject(pType.ToString(), typeof(MeshRenderer));
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Awake runs at once on an active object, else when the object first becomes active.
		/// </summary>
		public Component AddComponent(Type pType)
		{
			Component lComponent = Attach((Component)Activator.CreateInstance(pType));
			if (lComponent is Behaviour lBehaviour && activeInHierarchy)
			{
				Engine.Awake(lBehaviour);
			}
			return lComponent;
		}

		private Component Attach(Component pComponent)
		{
			pComponent.gameObject = this;
			mComponents.Add(pComponent);
			Engine.sComponents.Add(pComponent);
			return pComponent;
		}

		public T GetComponent<T>()
		{
			return mComponents.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// This object first, then its children depth first; inactive objects are skipped.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
			{
				return default;
			}
			T lFound = GetComponent<T>();
			for (int i = 0; lFound == null && i < transform.childCount; i++)
			{
				lFound = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			}
			return lFound;
		}

		public void SetActive(bool pValue)
		{
			bool lWasActive = activeInHierarchy;
			activeSelf = pValue;
			if (!lWasActive && activeInHierarchy)
			{
				Engine.Activate(this);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		internal bool mAwoken;
		internal bool mStarted;

		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Runs the routine to its first yield at once; the frame loop resumes it.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator pRoutine)
		{
			return Engine.StartCoroutine(this, pRoutine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWait;
		internal int mFrame;
		internal bool mDone;
	}
}
