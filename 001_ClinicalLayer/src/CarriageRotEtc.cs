/*
 * Detaches the object at Start. Each physics step then moves its rigidbody to the point where its
 * original local offset under the old parent now lies; its own rotation is left untouched.
 */
using UnityEngine;

public class CarriageRotEtc : MonoBehaviour
{
    Transform origParent;
    Vector3 origOffset;

    void Start()
    {
        origParent = transform.parent;
        origOffset = transform.localPosition;
        transform.parent = null;
    }

    void FixedUpdate()
    {
        GetComponent<Rigidbody>().MovePosition(origParent.TransformPoint(origOffset));
    }

}
