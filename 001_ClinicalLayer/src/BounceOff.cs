/*
 * On contact with a collider that has an ActorController, replaces that collider's rigidbody
 * velocity with the negated first contact normal, a speed of exactly 1.
 */
using UnityEngine;

public class BounceOff : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<ActorController>())
        {
            collision.collider.attachedRigidbody.velocity = -collision.contacts[0].normal;
        }
    }

}
