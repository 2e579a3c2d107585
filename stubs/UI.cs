// Plain stand-in for Unity's UI (UnityEngine.UI) and the UI Extensions' NicerOutline
// (UnityEngine.UI.Extensions): the state that src/ sets and the example shows, no drawing.
using System;

namespace UnityEngine.UI {

	public class Text : Component {

		public string text;
		public int fontSize;
		public Color32 color;

	}

	public class InputField : Component {

		public string text = string.Empty;
		public Action<string> onEndEdit;

	}

	public class Button : Component {

		public bool interactable = true;
		public Action onClick;

	}

	public class Image : Component {

		public Color32 color;

	}

}

namespace UnityEngine.UI.Extensions {

	public class NicerOutline : Component {

		public Vector2 effectDistance;
		public Color32 effectColor;

	}

}
