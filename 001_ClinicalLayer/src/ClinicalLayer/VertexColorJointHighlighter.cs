/*
 * Tints every vertex of bodyMesh with the compliance colour of the bone whose midpoint is nearest
 * to it in world space. Bones are the TrackedJoints under this object that have a childJoint, and
 * compliance is indexed by that child's JointType.
 */
using System.Linq;
using UnityEngine;

namespace ClinicalLayer
{
    /// <summary>
    /// Colours the body mesh's vertices by the compliance of the bone nearest to each.
    /// </summary>
    public class VertexColorJointHighlighter : MonoBehaviour
    {
        public MeshFilter bodyMesh;

        public void DisplayJointCompliance(float[] compliance)
        {
            TrackedJoint[] bones = GetComponentsInChildren<TrackedJoint>().Where(j => j.childJoint).ToArray();
            if (bodyMesh == null || bones.Length == 0) return;
            Mesh mesh = bodyMesh.mesh;
            Vector3[] vertices = mesh.vertices;
            Color[] colors = new Color[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 p = bodyMesh.transform.TransformPoint(vertices[i]);
                // Compares squared distances to bone midpoints; OrderBy is stable, so on a tie the
                // earlier bone in hierarchy order wins.
                TrackedJoint nearest = bones.OrderBy(j => (Vector3.Lerp(j.transform.position, j.childJoint.transform.position, 0.5f) - p).sqrMagnitude).First();
                colors[i] = JointHighlightMeshManager.ComplianceColor(compliance[(int)nearest.childJoint.thisType]);
            }
            mesh.colors = colors;
        }
    }
}
