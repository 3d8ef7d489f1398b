using UnityEngine;
using UnityEngine.EventSystems;

public class OKButtonSound : SoundThrower, IPointerClickHandler
{
	/// <summary>
	/// Key is set on every enable so each click plays the "button" sound.
	/// </summary>
	void OnEnable()
	{
		key = "button";
	}

	public void OnPointerClick(PointerEventData e)
	{
		DoAction();
	}

	// Update is called once per frame
	void Update()
	{
	}
}
