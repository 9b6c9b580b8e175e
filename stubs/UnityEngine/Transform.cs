// Stand-in for the Unity engine (not rebuilt): Transform and RectTransform. Positions are
// translations only: no rotation or scale is applied. A RectTransform's anchors are a point at its
// parent's centre, so its anchored position is its local position and its rect size its sizeDelta.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		private readonly List<Transform> mChildren = new List<Transform>();

		public Transform parent { get; private set; }
		public Vector3 localPosition { get; set; }
		public Vector3 localEulerAngles { get; set; }
		public int childCount => mChildren.Count;

		public Vector3 position
		{
			get { return parent is null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent is null ? value : value - parent.position; }
		}

		public void SetParent(Transform pParent)
		{
			SetParent(pParent, true);
		}

		public void SetParent(Transform pParent, bool pWorldPositionStays)
		{
			Vector3 lPosition = position;
			parent?.mChildren.Remove(this);
			parent = pParent;
			parent?.mChildren.Add(this);
			if (pWorldPositionStays)
			{
				position = lPosition;
			}
		}

		public Transform GetChild(int pIndex)
		{
			return mChildren[pIndex];
		}

		/// <summary>
		/// A child by name, or by a path of names separated by '/'; null when there is none.
		/// </summary>
		public Transform Find(string pPath)
		{
			Transform lFound = this;
			foreach (string lName in pPath.Split('/'))
			{
				lFound = lFound.mChildren.Find(c => c.gameObject.name == lName);
				if (lFound is null)
				{
					return null;
				}
			}
			return lFound;
		}

		public void Translate(Vector3 pTranslation)
		{
			localPosition += pTranslation;
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector3 anchoredPosition3D
		{
			get { return localPosition; }
			set { localPosition = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Scale(sizeDelta, pivot); }
			set
			{
				Vector2 lOffset = value - offsetMin;
				sizeDelta -= lOffset;
				anchoredPosition += Scale(lOffset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 lOffset = value - offsetMax;
				sizeDelta += lOffset;
				anchoredPosition += Scale(lOffset, pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis pAxis, float pSize)
		{
			sizeDelta = pAxis == Axis.Horizontal ? new Vector2(pSize, sizeDelta.y) : new Vector2(sizeDelta.x, pSize);
		}

		private static Vector2 Scale(Vector2 pA, Vector2 pB)
		{
			return new Vector2(pA.x * pB.x, pA.y * pB.y);
		}
	}
}
