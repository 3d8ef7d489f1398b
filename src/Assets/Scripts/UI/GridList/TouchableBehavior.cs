using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tap to select, tap again to decide; hovering is the mouse's select.
/// The subclasses act in the On...Event hooks.
/// </summary>
public class TouchableBehavior : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	// Set by the first click (and by the subclasses when they select or unselect): the next click decides
	public bool IsClickedOnce;

	/// <summary>
	/// IsClickedOnce is never cleared here. Unless a subclass clears it, every click after the
	/// first is a second click.
	/// </summary>
	public void OnPointerClick(PointerEventData e) {
		if (IsClickedOnce) {
			OnClick2ndEvent();
		} else {
			IsClickedOnce = true;
			OnClickEvent();
		}
	}

	/// <summary>
	/// Hover stands in for the first tap on a mouse.
	/// </summary>
	public void OnPointerEnter(PointerEventData e) {
		OnMouseOnEvent();
	}

	public void OnPointerExit(PointerEventData e) {
		OnMouseOutEvent();
	}

	public virtual void OnClickEvent() {
	}

	public virtual void OnClick2ndEvent() {
	}

	// Long click, drag-in and mouse-up would come from press, drag and release events: clicks, enters and exits are all this raises
	public virtual void OnLongClickEvent() {
	}

	public virtual void OnDragInEvent() {
	}

	public virtual void OnDragIn2ndEvent() {
	}

	public virtual void OnMouseOnEvent() {
	}

	public virtual void OnMouseOutEvent() {
	}

	public virtual void OnMouseUpEvent() {
	}

	/// <summary>
	/// Not raised by this class; subclasses call it themselves.
	/// </summary>
	public virtual void OnSelectedEvent(bool IsSelected) {
	}
}
