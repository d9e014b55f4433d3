// Stand-in for Unity's UnityEngine.UI and UnityEngine.EventSystems: plain components that hold what the scripts set.
namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic { }

	public class RawImage : Graphic {
		public Texture texture;
		public void SetNativeSize() {
			if (texture != null) ((RectTransform)transform).sizeDelta = new Vector2(texture.width, texture.height);
		}
	}

	public class Slider : MonoBehaviour {
		/// <summary>
		/// Stored as given; Unity's Slider clamps the value to its minimum and maximum.
		/// </summary>
		public float value;
	}

	public class Button : MonoBehaviour { }

	public class GridLayoutGroup : MonoBehaviour { }
}

namespace UnityEngine.EventSystems {
	public class PointerEventData {
		public Vector2 position;
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
}
