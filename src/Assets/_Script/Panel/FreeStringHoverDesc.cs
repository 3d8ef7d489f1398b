/*
 * Shows the configured text in the description panel while the pointer is over this UI element,
 * and closes the panel when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FreeStringHoverDesc : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public string body;

	public void OnPointerEnter(PointerEventData e) {
		DescPanel.OpenDesc(body);
	}

	public void OnPointerExit(PointerEventData e) {
		DescPanel.CloseDesc();
	}
}
