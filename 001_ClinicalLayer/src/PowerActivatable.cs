/*
 * Activate enables the first SteadyRotator and the first Animator found on this object or its
 * children. It also enables an optional extra Animator.
 */
using UnityEngine;

public class PowerActivatable : MonoBehaviour
{
    public Animator extraAnimator;
    public void Activate()
    {

        if (GetComponentInChildren<SteadyRotator>())
        {

            GetComponentInChildren<SteadyRotator>().enabled = true;
        }
        if (GetComponentInChildren<Animator>())
        {

            GetComponentInChildren<Animator>().enabled = true;
        }
        if (extraAnimator)
        {
            extraAnimator.enabled = true;
        }
    }
}
