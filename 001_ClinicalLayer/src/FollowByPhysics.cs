/*
 * Each physics step, moves its rigidbody to targ's position and rotation through MovePosition and
 * MoveRotation.
 */
using UnityEngine;

public class FollowByPhysics : MonoBehaviour
{
    public Transform targ;

    void FixedUpdate()
    {
        GetComponent<Rigidbody>().MovePosition(targ.position);
        GetComponent<Rigidbody>().MoveRotation(targ.rotation);
    }

}
