/*
 * Drives a rig of TrackedJoint children from one of several body-orientation sources, chosen by
 * currentFollowMode. Setting the mode unsubscribes from the old source and subscribes to the new
 * one. The NewFrameAvailable override copies that source's latest frame into
 * currentBodyOrientationFrame, and Update eases each joint's local rotation, and optionally the
 * root position, toward it. Start has to run first: it collects the joints and builds
 * jointsByChild, which Get/SetIgnoredJoints use to read and write per-joint ignore flags as
 * 25-entry arrays indexed by JointType. Visibility can follow tracking state or frame arrival
 * through a VisibilityController that Start finds or adds.
 */
using System.Collections.Generic;
using UnityEngine;
using Windows.Kinect;

namespace ClinicalLayer
{
    public class ModelControllerFollow : BodyOrientationUtilizer
    {
        /// <summary>
        /// When false, Update leaves the pose alone and forces isTracking false (unless visDebug).
        /// With disAppearWhenNoFrames set, Appear is then never called.
        /// </summary>
        public bool driving = true;
        public bool moveRoot;
        /// <summary>
        /// When set, the root keeps its position instead of being reset to (0, 0, -3) in the cases
        /// where moveRoot does not apply.
        /// </summary>
        public bool dontEvenDefaultIt;
        public bool onlyVisibleWhenTracked;
        /// <summary>
        /// When set, Update never writes isTracking, so DebugVisibility can toggle it by hand.
        /// </summary>
        public bool visDebug;
        public bool autoLive;
        public BodyOrientationProvider overrideSource;
        public KinectBodyOrientationSensor refToFollow;
        public MoveRepeater repeaterToFollow;
        /// <summary>
        /// Receives live kinect frames from a remote source
        /// </summary>
        public BodyFrameReceiver receiverToFollow;
        /// <summary>
        /// Backing field only: assign through currentFollowMode so the subscriptions change with
        /// it.
        /// </summary>
        private FollowMode m_currentFollowMode;
        public bool createBoxSkeletonInStart;
        private TrackedJoint[] joints;
        public BodyOrientationFrame currentBodyOrientationFrame;
        private JointFrame currJointFrame;
        /// <summary>
        /// Stays false until the first NewFrameAvailable, so Update does not pose from an empty
        /// frame before then.
        /// </summary>
        private bool haveSomeData;
        private bool m_isTracking;
        /// <summary>
        /// Lets the first isTracking assignment run even when it equals the default false, so
        /// visibility is applied at least once.
        /// </summary>
        private bool trackingSet;
        public bool disAppearWhenNoFrames;
        /// <summary>
        /// Set to 0.3 s by each new frame and counted down in Update; below zero the model
        /// disappears when disAppearWhenNoFrames is set.
        /// </summary>
        private float disappearTimer;
        [HideInInspector]
        public VisibilityController visibilityController;
        private Quaternion[] tRots;
        /// <summary>
        /// Keyed by the type of each joint's child, with the parent TrackedJoint as the value, so
        /// each bone is rotated by the rotation stored under its child's JointType.
        /// </summary>
        public Dictionary<JointType, TrackedJoint> jointsByChild = new Dictionary<JointType, TrackedJoint>();
        public Animation leftHandAnim;
        public Animation rightHandAnim;
        public AnimationClip leftHandOpenClip, leftHandClosedClip;
        /// <summary>
        /// Returns null for Neutral, ForceTPose and any other mode without a matching source.
        /// </summary>
        public BodyOrientationProvider currentBodySource
        {
            get
            {
                switch (currentFollowMode)
                {
                    case FollowMode.Live:
                        return refToFollow;
                    case FollowMode.LiveRemote:
                        return receiverToFollow;
                    case FollowMode.Recording:
                        return repeaterToFollow;
                    case FollowMode.Override:
                        return overrideSource;
                    default:
                        return null;
                }
            }
        }

        public FollowMode currentFollowMode
        {
            get => m_currentFollowMode;

            // The unsubscribe must come before the field changes, because currentBodySource reads
            // the current mode. Assigning the same mode again unsubscribes and resubscribes the
            // same source.
            set
            {
                UnSubscribeFrom(currentBodySource);
                m_currentFollowMode = value;

                switch (value)
                {
                    case FollowMode.Live:
                        SubscribeTo(refToFollow);
                        break;
                    case FollowMode.LiveRemote:
                        SubscribeTo(receiverToFollow);
                        break;
                    case FollowMode.Recording:
                        SubscribeTo(repeaterToFollow);
                        break;
                    case FollowMode.Override:
                        SubscribeTo(overrideSource);
                        break;
                }
            }
        }

        public bool isTracking
        {
            get => m_isTracking;

            set
            {
                // Skips a repeated Appear/Disappear when the value is unchanged. trackingSet makes
                // the very first assignment go through.
                if (m_isTracking == value && trackingSet) return;

                m_isTracking = value;
                trackingSet = true;

                if (onlyVisibleWhenTracked)
                {
                    if (value == true)
                    {
                        visibilityController.Appear();
                    }
                    else
                    {
                        visibilityController.Disappear();
                    }
                }
            }
        }

        [ContextMenu("HandAnimTest1")]
        void HandAnimTest1()
        {
            leftHandAnim.CrossFade("leftHandClosedClip", 1f);
        }
        [ContextMenu("HandAnimTest2")]
        void HandAnimTest2()
        {
            leftHandAnim.CrossFade("leftHandOpenClip", 1f);
        }

        /// <summary>
        /// Joints without a child are skipped. For two joints with the same child type, the first
        /// one kept wins and the second only logs a warning.
        /// </summary>
        private void GetJointsForDictionary()
        {
            foreach(TrackedJoint j in joints)
            {
                if (j.childJoint)
                {
                    if (jointsByChild.ContainsKey(j.childJoint.thisType))
                    {
                        Debug.LogWarning("Double joint, skipping! Type:" + j.childJoint.thisType + " GameObject name:" + j.childJoint.name + " Existing GameObject name:" + jointsByChild[j.childJoint.thisType]);
                    }
                    else
                    {
                        jointsByChild.Add(j.childJoint.thisType, j);
                    }
                }
            }
        }

        void Start()
        {
            // The rig adjuster re-parents the bones before the joints are collected, and a sensor
            // is looked up when none is assigned.
            if (GetComponent<RigAdjusterForKinect>() != null)
            {
                if (!refToFollow)
                {
                    refToFollow = FindObjectOfType<KinectBodyOrientationSensor>();
                }

                GetComponent<RigAdjusterForKinect>().MakeParentsWithRightOrientation();
            }

            joints = GetComponentsInChildren<TrackedJoint>();
            GetJointsForDictionary();

            if (createBoxSkeletonInStart)
            {
                BoxSkeleton b = GetComponent<BoxSkeleton>();

                if (b == null)
                {
                    b = gameObject.AddComponent<BoxSkeleton>();
                }

                b.CreateBoxSkeleton();
            }

            if (autoLive)
            {
                currentFollowMode = FollowMode.Live;
            }

            // This runs after autoLive, so when both are set the mode ends as Override, having
            // first subscribed to the live sensor and then unsubscribed from it.
            if (overrideSource != null)
            {
                currentFollowMode = FollowMode.Override;
            }

            visibilityController = GetComponent<VisibilityController>();

            if (!visibilityController)
            {
                visibilityController = gameObject.AddComponent<VisibilityController>();
            }

            // Fifteen seconds after Start, the left hand crossfades to the open clip.
            if (leftHandAnim) Invoke(nameof(HandAnimTest2), 15f);
        }

        [ContextMenu("Debug visibility fading")]
        void DebugVisibility()
        {
            isTracking = !isTracking;
        }

        /// <summary>
        /// Copies the latest frame from whichever source the current mode selects.
        /// </summary>
        public override void NewFrameAvailable()
        {
            currentBodySource.GetLatestFrame(out currentBodyOrientationFrame);

            haveSomeData = true;

            // Keeps the model visible for 0.3 s after the last frame. At 60 fps that is about 18
            // updates without a new frame.
            disappearTimer = 0.3f;
        }

        void Update()
        {
            disappearTimer -= Time.deltaTime;

            if (disAppearWhenNoFrames)
            {
                if (disappearTimer < 0f)
                {
                    visibilityController.Disappear();
                }
                else
                {
                    if (driving)
                    {
                        visibilityController.Appear();
                    }
                }
            }

            // In Neutral mode, before any data, or when not driving, the pose freezes and
            // isTracking goes false. With onlyVisibleWhenTracked set, that hides the model.
            if (currentFollowMode == FollowMode.Neutral || haveSomeData == false || driving == false)
            {
                if (!visDebug)
                {
                    isTracking = false;
                }

                return;
            }

            // A default frame has no joint array, so there is nothing to pose from yet.
            if(currentBodyOrientationFrame.jointFrames == null)
            {
                return;
            }
            if (!visDebug)
            {
                isTracking = currentBodyOrientationFrame.isTracking;
            }

            // Makes the easing rate frame-rate aware: deltaTime × 30, clamped to [0.016, 1]. At 60
            // fps this is 0.5; at 30 fps and slower it clamps to 1.
            float smooth = Mathf.Clamp(Time.deltaTime * 30, 0.016f, 1.0f);
            int jointCount = 0;

            foreach (TrackedJoint j in joints)
            {
                if (j.childJoint)
                {
                    // Indexed by the child's JointType, matching how jointsByChild is keyed.
                    currJointFrame = currentBodyOrientationFrame.jointFrames[(int)j.childJoint.thisType];
                    Quaternion targetRot;
                    if (currentFollowMode == FollowMode.ForceTPose)
                    {
                        // The target is only 20% of the way from the current rotation toward
                        // identity, and it is then lerped again below, so the T-pose is reached
                        // gradually.
                        targetRot = Quaternion.Lerp(j.transform.localRotation, Quaternion.identity, 0.2f);
                    }
                    else
                    {
                        targetRot = currJointFrame.jointRotLocal;
                    }

                    // The lerp factor is 0.5 × smooth × smoothingExtraMod × timeScale. At 60 fps
                    // that is 0.25, so each update covers a quarter of the remaining angle. A
                    // timeScale of 0 freezes the pose.
                    j.transform.localRotation = Quaternion.Lerp(j.transform.localRotation, targetRot, 0.5f * smooth * smoothingExtraMod * Time.timeScale);
                    jointCount++;
                }
            }
            bool fromLive = currentFollowMode == FollowMode.Live || currentFollowMode == FollowMode.LiveRemote;

            if (currentFollowMode != FollowMode.ForceTPose)
            {
                if (moveRoot)
                {
                    // Recorded and override sources always move the root; live sources move it
                    // only while the body is tracked. The return skips the default reset below.
                    if (fromLive == false || (fromLive && currentBodyOrientationFrame.isTracking))
                    {
                        transform.localPosition = Vector3.Lerp(transform.localPosition, currentBodyOrientationFrame.rootPosition, smooth * smoothingExtraMod * Time.timeScale);
                        return;
                    }
                }

                // Otherwise the root snaps to (0, 0, -3) on every update.
                if (!dontEvenDefaultIt) transform.localPosition = new Vector3(0f, 0f, -3f);
            }
        }

        /// <summary>
        /// Returns 25 flags indexed by JointType. Types with no joint in jointsByChild are reported
        /// as ignored.
        /// </summary>
        public bool[] GetIgnoredJoints()
        {
            bool[] ignoredJoints = new bool[25];
            for (JointType j = JointType.SpineBase; (int)j < 25; j++)
            {
                if (!jointsByChild.ContainsKey(j))
                {
                    ignoredJoints[(int)j] = true;
                    continue;
                }
                ignoredJoints[(int)j] = jointsByChild[j].ignored;
            }

            return ignoredJoints;
        }

        /// <summary>
        /// The ignoreds array needs at least 25 entries. Types with no joint are skipped, and
        /// setting ignored also recolours each joint's meshes.
        /// </summary>
        public void SetIgnoredJoints(bool[] ignoreds, bool visualizeMeshes)
        {
            for (JointType j = JointType.SpineBase; (int)j < 25; j++)
            {
                if (!jointsByChild.ContainsKey(j)) continue;
                jointsByChild[j].ignored = ignoreds[(int)j];
            }

            JointHighlightMeshManager jm = GetComponent<JointHighlightMeshManager>();

            if (jm != null && visualizeMeshes == true)
            {

                // With visualizeMeshes set, the highlight manager gets -501 for each ignored joint
                // and 1 for all others.
                float[] vals = new float[25];

                for (int j = 0; j < 25; j++)
                {
                    if (ignoreds[j] == true)
                    {
                        vals[j] = -501;
                    }
                    else
                    {
                        vals[j] = 1;
                    }
                }

                jm.DisplayJointCompliance(vals);
            }
        }

        /// <summary>
        /// Multiplies both the rotation and root easing rates. Nothing here changes it from 1.
        /// </summary>
        float smoothingExtraMod = 1f;
    }
}
