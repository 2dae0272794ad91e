/*
 * Mirrors the renderer's visibility callbacks into the visible field so other scripts can poll it.
 */
using UnityEngine;

public class IsVisiblePollable : MonoBehaviour
{
    public bool visible;

    void OnBecameVisible()
    {
        visible = true;
    }

    void OnBecameInvisible()
    {
        visible = false;
    }
}
