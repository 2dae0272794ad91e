/*
 * Pins the object's world rotation to the one recorded at Start and reapplies it every Update and
 * FixedUpdate, in edit mode too; the REset context menu entry records it again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ForceKeepRot : MonoBehaviour
{
    Quaternion origRot;

    [ContextMenu("REset")]
    void Start()
    {
        origRot = transform.rotation;
    }

    void Update()
    {
        SetRot();
    }

    void FixedUpdate()
    {
        SetRot();
    }

    void SetRot()
    {
        transform.rotation = origRot;
    }
}
