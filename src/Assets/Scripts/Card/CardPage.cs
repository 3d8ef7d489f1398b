/*
 * Keeps a page's anchored position cached, so tweens can move only its x through SetPosX and read
 * it back through PosX.
 */
using UnityEngine;

public class CardPage : MonoBehaviour
{
    public int page = 1;

    RectTransform rt;
    Vector3 vec;

    void OnEnable()
    {
        rt = GetComponent<RectTransform>();
        vec = rt.anchoredPosition;
    }

    public void SetPosX(float x)
    {
        vec.x = x;
        rt.anchoredPosition = vec;
    }

    public float PosX { get { return vec.x; } }
}
