/*
 * Plays a sound effect on click; each enable resets the key to "open", overriding any value set in
 * the inspector.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CancelButtonSound : SoundThrower, IPointerClickHandler
{
    void OnEnable()
    {
        key = "open";
    }

    public void OnPointerClick (PointerEventData e)
    {
        DoAction();
    }
}
