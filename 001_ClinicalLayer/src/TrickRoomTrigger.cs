/*
 * Teleports an actor while it stays in the trigger. Once the actor faces close enough to
 * DirTransform's forward, it moves to TrickRoomB, keeping its offset from this trigger. Leaving
 * first cancels this.
 */
using UnityEngine;

public class TrickRoomTrigger : MonoBehaviour
{
    public Transform TrickRoomB;
    public Transform DirTransform;

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.gameObject.name + " enter");
        actor = other.gameObject.GetComponentInParent<ActorController>();
    }

    private void Update()
    {
        // A dot product above 0.4 between the two unit forward vectors means they are less than
        // about 66 degrees apart.
        if (actor && Vector3.Dot(actor.transform.forward, DirTransform.forward) > 0.4f)
        {
            Vector3 offset = actor.transform.position - transform.position;

            actor.transform.position = TrickRoomB.transform.position + offset;
            actor = null;
        }
    }

    ActorController actor;
    private void OnTriggerExit(Collider other)
    {
        Debug.Log(other.gameObject.name + " exit");
        ActorController oactor = other.gameObject.GetComponentInParent<ActorController>();
        if (actor != null && oactor == actor)
        {
            actor = null;
        }
    }
}
