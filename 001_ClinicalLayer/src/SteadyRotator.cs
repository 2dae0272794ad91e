/*
 * Spins the object by speed degrees per second around each axis. The first FixedUpdate creates a
 * sibling helper with the same pose. The helper is rotated each step and its rotation copied back,
 * through Rigidbody.MoveRotation when phys is set.
 */
using UnityEngine;

public class SteadyRotator : MonoBehaviour
{
    public Vector3 speed;
    public bool phys;
    Transform refObj;
    private void FixedUpdate()
    {
        if (refObj == null)
        {
            refObj = new GameObject("refob").transform;
            refObj.parent = transform.parent;
            refObj.rotation = transform.rotation;
            refObj.position = transform.position;
            refObj.localScale = transform.localScale;
        }
        refObj.Rotate(speed * Time.deltaTime);

        if (phys)
        {
            GetComponent<Rigidbody>().MoveRotation(refObj.rotation);
        }
        else
        {
            transform.rotation = refObj.rotation;
        }
    }
}
