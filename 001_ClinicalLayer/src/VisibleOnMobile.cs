/*
 * Hides this canvas group by setting its alpha to zero on every non-mobile platform.
 */
using UnityEngine;

public class VisibleOnMobile : MonoBehaviour
{
    void Start()
    {
        if(!Application.isMobilePlatform)
        {
            GetComponent<CanvasGroup>().alpha = 0;
        }
    }

}
