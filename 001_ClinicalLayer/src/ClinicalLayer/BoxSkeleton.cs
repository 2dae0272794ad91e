/*
 * Builds a visual skeleton from cube primitives. CreateBoxSkeleton walks every TrackedJoint under
 * this object, and for each one that has a childJoint it places one cube halfway between the two
 * joints, parented to the joint so the cube moves with it.
 */
using UnityEngine;

namespace ClinicalLayer
{
    /// <summary>
    /// Puts a box between each TrackedJoint and its childJoint, as KinectBodyOrientationSensor does
    /// for its own rig.
    /// </summary>
    public class BoxSkeleton : MonoBehaviour
    {
        public float boxWidth = 0.05f;

        public void CreateBoxSkeleton()
        {
            foreach (TrackedJoint j in GetComponentsInChildren<TrackedJoint>())
            {
                if (j.childJoint)
                {
                    GameObject newBone = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    newBone.name = "boxjoint";
                    Vector3 jPos = j.transform.position;
                    Vector3 cPos = j.childJoint.transform.position;
                    newBone.transform.position = Vector3.Lerp(jPos, cPos, 0.5f);
                    newBone.transform.parent = j.transform;
                    newBone.transform.localRotation = Quaternion.identity;
                    // With identity local rotation the cube's length runs along the joint's own Y
                    // axis and is 80% of the joint gap, so joints 0.5 apart give a 0.4-long box.
                    newBone.transform.localScale = new Vector3(boxWidth, Vector3.Distance(jPos, cPos) * 0.8f, boxWidth);
                }
            }
        }
    }
}
