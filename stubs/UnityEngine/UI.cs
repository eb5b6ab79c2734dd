// A stand-in for Unity's UI: a slider kept to whole numbers within its range, and a text.
namespace UnityEngine.UI {
	public class Slider : MonoBehaviour {
		public float minValue;
		public float maxValue;
		float current;

		public float value {
			get { return current; }
			// This stub always rounds, whereas Unity's slider rounds only when wholeNumbers is
			// set.
			set { current = System.Math.Clamp(System.MathF.Round(value), minValue, maxValue); }
		}
	}

	public class Text : MonoBehaviour {
		public string text;
	}
}
