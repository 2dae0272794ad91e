/*
 * Reports a win to the KimmokkererPersistentHandler when a collider named "ball" enters this
 * trigger.
 */
using UnityEngine;

public class WinTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.name != "ball")
        {
            return;
        }
        FindObjectOfType<KimmokkererPersistentHandler>().WinLevel();
    }
}
