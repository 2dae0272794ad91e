/*
 * Calls onWasHit when a body named "ball" starts colliding with this object and ignores all other
 * collisions.
 */
using System;
using UnityEngine;

public class OnHitReporter : MonoBehaviour
{
    public Action onWasHit;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.other.name != "ball")
        {
            return;
        }
        onWasHit();
    }
}
