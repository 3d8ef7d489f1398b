/*
 * Forwards TouchableBehavior input to the linked SelectionCard: a first click or drag-in selects,
 * a second one decides, a long click is passed on, and hover in and out are used only on devices
 * without touch.
 */
using UnityEngine;

public class SelectionCardOperater : TouchableBehavior
{
    public SelectionCard ThisCard;

    public override void OnClickEvent()
    {
        ThisCard.OnSelect();
    }

    public override void OnLongClickEvent()
    {
        ThisCard.OnLongClick();
    }

    public override void OnDragInEvent()
    {
        OnClickEvent();
    }

    public override void OnClick2ndEvent()
    {
        ThisCard.OnDecide();
    }

    public override void OnDragIn2ndEvent()
    {
        OnClick2ndEvent();
    }

    public override void OnMouseOnEvent()
    {
        // On touch devices hover is ignored, so the description opens only by tapping.
        if (!GameData.TouchDevice)
        {
            ThisCard.OnSelect();
        }
    }

    public override void OnMouseOutEvent()
    {
        if (!GameData.TouchDevice)
        {
            ThisCard.OnMouseOut();
        }
    }

    public override void OnMouseUpEvent()
    {
        ThisCard.OnMouseUp();
    }
}
