/*
 * Shows power reaching a PowerActivatable. The line turns yellow, the target is activated after
 * two seconds, and the line turns black two seconds later. feedingPower stays true afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerDeliveringCable : MonoBehaviour
{
    public PowerActivatable connectedTo;
    public LineRenderer rend;

    public bool feedingPower;

    public void StartFeedingPower()
    {
        StartCoroutine(PowerFeeding());
    }

    IEnumerator PowerFeeding()
    {
        feedingPower = true;
        rend.material.color = Color.yellow;
        yield return new WaitForSeconds(2);
        connectedTo.Activate();
        yield return new WaitForSeconds(2);
        rend.material.color = Color.black;
    }
}
