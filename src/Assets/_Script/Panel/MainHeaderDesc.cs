/*
 * While hovered, shows the localized string for the configured key in the description panel, and
 * closes it when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MainHeaderDesc : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public string key;

	public void OnPointerEnter(PointerEventData e) {
		DescPanel.OpenDesc(LangManager.GetString(key));
	}

	public void OnPointerExit(PointerEventData e) {
		DescPanel.CloseDesc();
	}
}
