/*
 * Turns off this object's camera at Start if an active RunningKimmokkerConsole exists.
 */
using UnityEngine;

public class DisableCamUntilRTIfNeeded : MonoBehaviour
{

    void Start()
    {
        if (FindObjectOfType<RunningKimmokkerConsole>())
            GetComponent<Camera>().enabled = false;
    }

}
