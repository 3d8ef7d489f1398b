/*
 * Sends every hover, drag-in and click event to the AilmentIcon on the same GameObject to show its
 * description, and closes the shared description panel only on mouse-out, so that icon component
 * must sit beside this one.
 */
using UnityEngine;

public class AilmentIconHover : TouchableBehavior {

	public override void OnMouseOnEvent(){
		GetComponent<AilmentIcon> ().OpenDesc ();
	}

	public override void OnMouseOutEvent(){
		DescPanel.CloseDesc ();
	}

	public override void OnDragInEvent(){
		GetComponent<AilmentIcon> ().OpenDesc ();
	}

	public override void OnClickEvent(){
		GetComponent<AilmentIcon> ().OpenDesc ();
	}

	public override void OnClick2ndEvent(){
		GetComponent<AilmentIcon> ().OpenDesc ();
	}

	public override void OnDragIn2ndEvent(){
		GetComponent<AilmentIcon> ().OpenDesc ();
	}

}
