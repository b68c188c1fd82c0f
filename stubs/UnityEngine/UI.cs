// Stand-in for UnityEngine.UI (uGUI): graphics and controls keep their values; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine
{
	public enum HorizontalWrapMode { Wrap, Overflow }
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform
		{
			// A RectTransform is added on first use when missing; in Unity a Graphic always has
			// one.
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
		}
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public HorizontalWrapMode horizontalOverflow;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		// No art sizes here: the rect keeps its size.
		public void SetNativeSize()
		{
		}
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Toggle : Selectable
	{
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		bool on;

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value)
					return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : Selectable
	{
		public int value;
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public Vector2 velocity;
	}
}
