/*
 * Represents one bone of a tracked rig. It names a Kinect JointType, may link to a child joint,
 * and colours its meshes by state: grey for ignored, blue for will-be-tracked, green for within
 * bounds, red for out of bounds. Setting ignored changes the state, and Start marks each joint
 * ignored. In its first LateUpdate, each joint registers itself as its child's parentJoint.
 */
using UnityEngine;
using Windows.Kinect;

namespace ClinicalLayer
{
    public class TrackedJoint : MonoBehaviour
    {
        public JointType thisType;
        public TrackedJoint childJoint;
        [HideInInspector]
        public TrackedJoint parentJoint;
        TrackedJointState m_state = TrackedJointState.WithinBounds;
        JointFrame m_jointFrame;
        /// <summary>
        /// Refreshed from the current local rotation on every read.
        /// </summary>
        public JointFrame frame
        {
            get
            {
                m_jointFrame.jointRotLocal = transform.localRotation;
                return m_jointFrame;
            }
        }

        bool m_ignored;

        public bool ignored
        {
            get => m_ignored;

            set
            {
                m_ignored = value;

                if (value == true)
                {
                    state = TrackedJointState.Ignored;
                }
                else
                {
                    state = TrackedJointState.WillBeTracked;
                }
            }

        }

        public Renderer[] colorableMeshes;
        [HideInInspector]
        public JointType setChildToType;
        bool parentSet;

        void Start()
        {
            ignored = true;
        }

        void LateUpdate()
        {
            if (parentSet) return;

            if (childJoint)
            {
                childJoint.parentJoint = this;
            }

            parentSet = true;
        }

        public TrackedJointState state
        {
            get
            {
                return m_state;
            }

            set
            {
                // Skips repeated colour writes. The initial WithinBounds state has no colour
                // applied until the state changes.
                if (m_state == value) return;

                switch (value)
                {
                    case TrackedJointState.Ignored:
                        ChangeColor(Color.grey);
                        break;
                    case TrackedJointState.OutOfBounds:
                        ChangeColor(Color.red);
                        break;
                    case TrackedJointState.WithinBounds:
                        ChangeColor(Color.green);
                        break;
                    case TrackedJointState.WillBeTracked:
                        ChangeColor(Color.blue);
                        break;
                    default:
                        break;
                }

                m_state = value;
            }
        }

        void ChangeColor(Color c)
        {
            if (colorableMeshes == null || colorableMeshes.Length == 0) return;

            foreach (Renderer r in colorableMeshes)
            {
                // Reading Renderer.material gives each renderer its own material instance, so
                // shared materials are not recoloured.
                r.material.color = c;
            }


        }

        public void Clicked()
        {
            ignored = !ignored;
        }

        void OnDrawGizmos()
        {
            if (!childJoint)
            {
                Gizmos.color = Color.red;
            }
            else
            {
                Gizmos.color = Color.green;
            }

            // Also halves alpha, so the spheres are drawn translucent.
            Gizmos.color *= 0.5f;

            Gizmos.DrawSphere(transform.position, 0.05f);
        }
    }
}
