/*
 * Forwards a card's touch and mouse events to its grid manager. The first click or drag-in selects
 * and the second decides, while hover selects or clears only on non-touch devices.
 */
using UnityEngine;

public class SelectableCardOperater : TouchableBehavior {

	public OneSelectGridManager GridManager;
	public SelectableCard ThisCard;

	public void Init(OneSelectGridManager ThisManager) {
		GridManager = ThisManager;
	}

	public override void OnClickEvent() {
		SetSelectedFrame();
	}

	public override void OnDragInEvent() {
		SetSelectedFrame();
	}

	public override void OnClick2ndEvent() {
		GridManager.DecideOne(this);
	}

	public override void OnDragIn2ndEvent() {
		OnClick2ndEvent();
	}

	public override void OnMouseOnEvent() {
		if(!GameData.TouchDevice) {
			OnClickEvent();
		}
	}

	public override void OnMouseOutEvent() {
		if(!GameData.TouchDevice) {
			UnSelectCard();
		}
	}

	private void SetSelectedFrame() {
		GridManager.SetSelected(this);
	}

	/// <summary>
	/// Keeps the first-click state in step with the card's frame, so a selected card treats the
	/// next click as the second.
	/// </summary>
	public override void OnSelectedEvent(bool IsSelected) {
		IsClickedOnce = IsSelected;
		ThisCard.SetSelected(IsSelected);
	}

	private void UnSelectCard() {
		GridManager.SetSelected(null);
	}
}
