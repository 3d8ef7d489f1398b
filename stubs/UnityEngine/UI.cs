// Stand-in for UnityEngine.UI (Unity engine): the widgets hold their values; nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic {}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Outline : MonoBehaviour {}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable {}

	public class Toggle : Selectable
	{
		public bool isOn { get; set; }
	}

	public class Slider : Selectable
	{
		/// <summary>
		/// The value is stored unclamped here, unlike Unity, which clamps it between minValue and
		/// maxValue.
		/// </summary>
		public float value { get; set; }
		public float maxValue { get; set; } = 1f;
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}
}
