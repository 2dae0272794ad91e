/*
 * On player entry, enables animator if one is set and records beenTrigged. It shares
 * BennetFoddyTrigg's 2-second cooldown, so an entry right after an accepted one there is ignored.
 */
using UnityEngine;

public class CreditTrigg : MonoBehaviour
{
    public Animator animator;
    public bool beenTrigged;
    void OnTriggerEnter(Collider other)
    {
        if (!other.GetComponentInParent<ActorController>())
            return;
        if (BennetFoddyTrigg.TriggedRecentlyCheck())
            return;

        if (animator)
            animator.enabled = true;

        beenTrigged = true;
    }
}
