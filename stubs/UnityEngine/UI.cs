/*
 * Stand-in for Unity's UI and event system (Unity is not available here): the widgets keep the state
 * the scripts set, and a button's onClick is what the host invokes when it is clicked.
 */
using System;

namespace UnityEngine.UI {

	public class Graphic : MonoBehaviour {
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public bool IsActive() { return gameObject.activeInHierarchy && enabled; }
	}

	public class Image : Graphic {
		public float fillAmount = 1;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Button : MonoBehaviour {
		public bool interactable = true;
		public Action onClick;
	}

	public class CanvasGroup : Component {
		public float alpha = 1;
	}
}

namespace UnityEngine.EventSystems {

	public class EventSystem {
		public static readonly EventSystem current = new EventSystem();
		// The host's taps are never on a UI element (its buttons are clicked by name).
		public bool IsPointerOverGameObject() { return false; }
	}
}
