// Stand-in for the Unity engine (not rebuilt): the UI components and events the scripts use.
// Nothing is drawn or laid out: LayoutRebuilder does nothing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> mListeners = new List<UnityAction>();

		public void AddListener(UnityAction pCall)
		{
			mListeners.Add(pCall);
		}

		public void Invoke()
		{
			foreach (UnityAction lCall in mListeners.ToArray())
			{
				lCall();
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : Events.UnityEvent { }

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform pLayoutRoot) { }
	}
}
