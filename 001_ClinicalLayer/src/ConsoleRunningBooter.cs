/*
 * Shows targetConsole only while a collider whose parents include an ActorController is inside
 * this trigger. Entering activates the console's object; leaving, and Start, deactivate it and put
 * consoleTurnedOffTexture on its screen material.
 */
using UnityEngine;

public class ConsoleRunningBooter : MonoBehaviour
{
    public RunningKimmokkerConsole targetConsole;
    public Texture2D consoleTurnedOffTexture;
    void OnTriggerEnter(Collider other)
    {
        if (!other.GetComponentInParent<ActorController>())
            return;


        TurnOn();
    }

    void OnTriggerExit(Collider other)
    {
        if (!other.GetComponentInParent<ActorController>())
            return;

        TurnOff();
    }

    void Start()
    {
        // Turning off at Start makes the console begin hidden even if it is active in the scene.
        TurnOff();
    }

    void TurnOff()
    {
        targetConsole.gameObject.SetActive(false);
        targetConsole.screen.material.mainTexture = consoleTurnedOffTexture;

    }
    void TurnOn()
    {
        targetConsole.gameObject.SetActive(true);
    }


}
