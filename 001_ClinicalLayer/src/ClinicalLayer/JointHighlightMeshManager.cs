using UnityEngine;

namespace ClinicalLayer
{
    /// <summary>
    /// Colours the meshes of the joint that drives each scored bone by its compliance.
    /// </summary>
    public class JointHighlightMeshManager : MonoBehaviour
    {
        /// <summary>
        /// Grey for an ignored joint (-501), else red (0) to green (1).
        /// </summary>
        public static Color ComplianceColor(float compliance)
        {
            return compliance == -501 ? Color.grey : Color.Lerp(Color.red, Color.green, compliance);
        }

        /// <summary>
        /// compliance is indexed by the JointType the bone ends at.
        /// </summary>
        public void DisplayJointCompliance(float[] compliance)
        {
            foreach (TrackedJoint j in GetComponentsInChildren<TrackedJoint>())
            {
                if (!j.childJoint || j.colorableMeshes == null) continue;
                foreach (Renderer r in j.colorableMeshes)
                {
                    r.material.color = ComplianceColor(compliance[(int)j.childJoint.thisType]);
                }
            }
        }
    }
}
