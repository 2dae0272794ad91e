/*
 * Turns Kinect body data into per-joint rotations on a rig of TrackedJoint transforms and serves
 * them as BodyOrientationFrames. BodySourceManager calls NewBodyFrameArrived, which picks the body
 * to follow, writes corrected rotations onto the rig, places the root reference and notifies
 * subscribers. A subscriber then calls GetLatestFrame, which copies each joint's frame into a
 * reused buffer once per arrival. Start builds the joint dictionary, the buffer and the T-pose
 * rotations that later rotations are made relative to.
 */
using System.Collections.Generic;
using UnityEngine;
using Windows.Kinect;

namespace ClinicalLayer
{
	//In charge of actually translating the data from the Kinect sensor to the ClinicalLayer-level joints and then to JointFrames.
	public class KinectBodyOrientationSensor : BodyOrientationProvider
	{
		public bool multipleBodies = false;
		public int thisBodyNum = 0;

		/// <summary>
		/// Each TrackedJoint is stored under the type of its child joint, so looking up a JointType
		/// returns the transform whose bone points to it. Two joints with the same child type make
		/// Add throw.
		/// </summary>
		public Dictionary<JointType, TrackedJoint> jointsByChild = new Dictionary<JointType, TrackedJoint> ();

		private Body thisBody;
		private BodySourceManager bodyManager;
		private bool haveFocusBody=false;
		private ulong focusBodyID;
		private TrackedJoint[] realJoints;

		/// <summary>
		/// Subtracted from the root height in GetRootPosition.
		/// </summary>
		private float feetToPelvisHeight = 0.91f;

		/// <summary>
		/// Indexed by JointType. Holds the world rotations of the rig, captured in Start before any
		/// tracking data is applied.
		/// </summary>
		private Quaternion[] tPoseRotations;

		//for bone box skeleton debugging
		public bool showAllGizmos = true;

		//is the kinected person (in)capable of being seen
		public bool isTracking
		{
			get
			{
				// Forcing only changes what this getter returns; the stored flag keeps its real
				// value.
				if(debugForceTracked)
				{
					return true;
				}
				return m_tracking;
			}
			set
			{
				m_tracking = value;
			}
		}
		private bool m_tracking;

		//for comparing to BodyOrientationFrame from a different provider
		public Transform[] zeroedBoxes = new Transform[25];

		private void Awake()
		{
			// Registers with the body source manager, which later calls NewBodyFrameArrived.
			BodySourceManager.instance.Subscribe (this);
		}

		void Start ()
		{
			// Resetting this object's rotation first keeps the T-pose rotations read below free of
			// its placement in the scene.
			transform.rotation = Quaternion.identity;

			if (zeroedBoxesDebug) 
			{
				// Debug boxes sit in a row 100 units up and 4 units apart per joint index; for
				// example, joint 5 is at x = 20.
				Vector3 debugBallPos = new Vector3 (0, 100, 0);
				for (int i = 0; i < 25; i++)
				{
					//don't debug stuff that we know is bogus, like hand rotations or ignored joints
					if(i == (int)JointType.SpineBase || Utils.JointTypeIgnored((JointType)i))
						continue;
					
					GameObject newZeroedBox = Instantiate (zeroedBoxPrefab);
					newZeroedBox.transform.position = debugBallPos + new Vector3 (i * 4, 0, 0);
					newZeroedBox.transform.localScale = Vector3.one * 3;
					newZeroedBox.name = ((JointType)i).ToString();
					zeroedBoxes [i] = newZeroedBox.transform;
				}
			}
				

			 bodyManager = BodySourceManager.instance;

			 // The dictionary must be filled from realJoints first, because ReadTPoseRotations and
			 // GetLatestFrame read it.
			 realJoints = GetComponentsInChildren<TrackedJoint>();
			 GetJointsForDictionary ();
			 CreateBoxSkeleton ();

			buffer = new BodyOrientationFrame ();
			buffer.jointFrames = new JointFrame[25];
			for (int i = 0; i < 25; i++)
			{
				buffer.jointFrames[i].jointRotLocal = Quaternion.identity;
			}

			ReadTPoseRotations ();
		}

		void ReadTPoseRotations ()
		{
			System.Text.StringBuilder missingNames = new System.Text.StringBuilder ();
			tPoseRotations = new Quaternion[25];
			// Joints with no dictionary entry keep the default quaternion and are named in the
			// warning. The warning is logged even when nothing is missing.
			for (JointType j = JointType.SpineBase; (int)j < 25; j++) 
			{
				if(!jointsByChild.ContainsKey(j))
				{
					missingNames.Append (j.ToString () + " ");
					continue;
				}
				tPoseRotations[(int)j] = jointsByChild [j].transform.rotation;
			}
			Debug.LogWarning ("Base skeleton lacks joints: " + missingNames.ToString ());
		}

		public bool zeroedBoxesDebug = false;
		public GameObject zeroedBoxPrefab;

		void Update ()
		{
			if (zeroedBoxesDebug) 
			{
				for (JointType j = JointType.SpineBase; (int)j < 25; j++)
				{
					if(zeroedBoxes[(int)j]!=null && jointsByChild.ContainsKey(j))
					{
						Quaternion notZeroed = jointsByChild [j].transform.localRotation;
						// Removing the T-pose rotation shows each joint relative to rest. The yaw
						// is then zeroed, so only pitch and roll are displayed.
						Quaternion zeroed = notZeroed * Quaternion.Inverse (tPoseRotations [(int)j]);
						zeroedBoxes [(int)j].rotation = zeroed;
						Vector3 zeroedRotEulers = zeroedBoxes[(int)j].eulerAngles;
						zeroedRotEulers.y = 0f;
						zeroedBoxes[(int)j].eulerAngles = zeroedRotEulers;
					} 
				}
			}
		}


		private BodyOrientationFrame buffer;

		public override void GetLatestFrame(out BodyOrientationFrame returnbuffer)
		{
			// With no new arrival, the previous buffer is returned unchanged, so repeated calls
			// between arrivals do no work.
			if (!getNewData)
			{
				returnbuffer = buffer;
				return;
			}

			for (JointType j = JointType.SpineBase; (int)j < 25; j++)
			{
				// Spine base and ignored joints are never written, so their slots keep the
				// identity set in Start.
				if (j != JointType.SpineBase && !Utils.JointTypeIgnored(j))
				{
					// Needs a dictionary entry for every joint type other than SpineBase that is
					// not ignored.
					buffer.jointFrames[(int)j] = jointsByChild[j].frame;
				}
			}

			buffer.rootPosition = rootPosition;
			buffer.isTracking = isTracking;
			buffer.ignoredJoints = new bool[25];

			returnbuffer = buffer;
			getNewData = false;
        }

		//only called externally for interface testing purposes
		public ulong GetCurrentBodyID()
		{
			return thisBody.TrackingId;
		}

		void GetJointsForDictionary ()
		{
			foreach (TrackedJoint j in realJoints) 
			{
				// Joints without a child are chain ends and stay out of the dictionary.
				if (j.childJoint == null) continue;
			jointsByChild.Add (j.childJoint.thisType, j);
			}
		}

        private bool getNewData;

        //called by the body(frame) manager
        public void NewBodyFrameArrived()
        {
            // Set before the early returns, so even an arrival with no usable body makes the next
            // GetLatestFrame rebuild the buffer, now with isTracking false.
            getNewData = true;
            isTracking = false;

            Body[] bodies = bodyManager.GetData();
            if (bodies == null)
            {
                if (debug)
                {
                    print("Could not get body array!");
                }
                return;
            }
            //find body with this index
            thisBody = null;
			Windows.Kinect.Vector4 calcRot;
			Quaternion fixedRot;
            if (multipleBodies) //for testing interface
            {
                thisBody = bodies[thisBodyNum];
            }
            else
            {
                for (int index = 0; index < bodies.Length; index++)
                {

					// Without a focus, the first tracked body in array order becomes the focus.
					// After that, only the body with that tracking ID is followed, so another
					// person stepping in does not take over. If the focus body is seen untracked,
					// the focus clears, and later entries in the same pass can become the new
					// focus.
					if (!haveFocusBody) 
					{
						if (bodies [index].IsTracked) 
						{
							haveFocusBody = true;
							focusBodyID = bodies [index].TrackingId;
							thisBody = bodies [index];
						}
					}
					else
					{
						if (bodies [index].TrackingId == focusBodyID) 
						{
							if (bodies [index].IsTracked) {
								thisBody = bodies [index];
							} else 
							{
								//focusbody lost?
								haveFocusBody = false;
							}
						}
					}
                }
            }

            // With no usable body, the rig is pushed 3 units back and the method returns without
            // notifying subscribers.
            if (thisBody == null || !thisBody.IsTracked)
            {
                if (debug)
                {
                    print("No bodies or set body not tracking!");
                }

                haveFocusBody = false;

                posAdjuster.localPosition = new Vector3(0, 0, -3);
                return;
            }
            else
            {
                posAdjuster.localPosition = Vector3.zero;
            }

            isTracking = true;
			foreach (TrackedJoint j in realJoints)
            {
				if (j.childJoint) 
				{
					JointType childType = j.childJoint.thisType;
					Debug.DrawLine(j.transform.position, j.childJoint.transform.position);

					calcRot = thisBody.JointOrientations [childType].Orientation;
					// The head takes the manager's headRot instead of the sensor's head joint
					// orientation.
					if (childType == JointType.Head) 
					{
						calcRot = bodyManager.headRot;
					}
					// Negating X and Y mirrors the rotation across the Z axis, the same flip
					// CameraSpaceToUnityWorldSpace applies to positions.
					fixedRot = new Quaternion (-calcRot.X, -calcRot.Y, calcRot.Z, calcRot.W);
					// A body clipped at the left or right edge, alone or with other edges, is not
					// tracked.
					if ((thisBody.ClippedEdges & (FrameEdges.Left | FrameEdges.Right)) != 0)
					{
						isTracking = false;
					}

					if (childType == JointType.ShoulderLeft) 
					{
						// The shoulders get a fixed 12 degree roll about Z, with opposite signs
						// for left and right.
						fixedRot *= Quaternion.Euler (0f, 0f, 12f);
					}
					if (childType == JointType.ShoulderRight) 
					{
						fixedRot *= Quaternion.Euler (0f, 0f, -12f);
					}

					j.transform.rotation = fixedRot; 
					// Head, neck and ankle joints keep the converted sensor rotation. Every other
					// joint is made relative to the T-pose rotation stored under its child's type,
					// matching the dictionary key.
					if (j.thisType != JointType.Head
						&& j.thisType != JointType.Neck
						&& j.thisType != JointType.AnkleLeft
						&& j.thisType != JointType.AnkleRight
					)
					{
						j.transform.rotation = j.transform.rotation * Quaternion.Inverse (tPoseRotations [(int)j.childJoint.thisType]);
					}
				}
			}
            
			// rotAdjuster takes the floor tilt and posAdjuster takes its inverse.
			rotAdjuster.rotation = bodyManager.floorAdjustmentQuat; 
			posAdjuster.rotation = Quaternion.Inverse (bodyManager.floorAdjustmentQuat); 


			// The spine base camera-space position becomes the root reference, with Z flipped into
			// Unity's convention.
			posRef.localPosition = CameraSpaceToUnityWorldSpace(thisBody.Joints[JointType.SpineBase].Position);


			NotifySubscribersAboutNewFrame();
		}

		private Vector3 rootPosition
		{
			get
			{
                return GetRootPosition();
			}
		}
        private bool haveNewRootPos;
        private Vector3 cachedRootPos;

        private Vector3 GetRootPosition()
        {
            // Example: posRef 1.0 above this object and a floor plane W of 0.8 give a root height
            // of 1.0 - 0.91 + 0.8 = 0.89.
            Vector3 restPos = posRef.position;

            Vector3 extraAdjust = (restPos - transform.position);

            extraAdjust.y -= feetToPelvisHeight;
            extraAdjust.y += bodyManager.floorPlane.W;

            return extraAdjust;
		}

		private Vector3 CameraSpaceToUnityWorldSpace (CameraSpacePoint campoint)
		{
			return new Vector3 (campoint.X, campoint.Y, -campoint.Z);
		}

		public Transform rotAdjuster;
		public Transform posAdjuster;
        public Transform posRef;

        public bool debug;

		public Vector3 leftFootRotOffset;
		public Vector3 rightFootRotOffset;

		public bool debugForceTracked = false;

		public GameObject bonePrefab;

		[ContextMenu("Clear box skeleton")]
		void ClearBoxSkeleton ()
		{
			List<GameObject> thingsToZap = new List<GameObject> ();

			foreach (Transform t in GetComponentsInChildren<Transform>()) 
			{
				// Matches the name CreateBoxSkeleton gives each bone.
				if (t.name == "boxjoint") 
				{
					thingsToZap.Add (t.gameObject);
				}
			}

			print(thingsToZap.Count);

			while (thingsToZap.Count>0) 
			{
				// DestroyImmediate lets the context menu remove the boxes in edit mode.
				DestroyImmediate (thingsToZap [0]);
				thingsToZap.RemoveAt (0);
			}
		}

		[ContextMenu("Do box skeleton")]
		void DoBoxSkeleton() {
			// realJoints is refreshed first, so this works from the editor before Start has run.
			realJoints = GetComponentsInChildren<TrackedJoint>();
			CreateBoxSkeleton ();
		}

		void CreateBoxSkeleton ()
		{
			foreach (TrackedJoint j in realJoints)
			{
				if (j.childJoint)
				{
					GameObject newBone = Instantiate (bonePrefab);
					newBone.name = "boxjoint";
					Vector3 jPos = j.transform.position;
					Vector3 cPos = j.childJoint.transform.position;

					// Each box sits halfway between a joint and its child, is parented to the
					// joint and is stretched on Y to 80% of the bone length; for example, a 0.5
					// bone gives a 0.4 box.
					Vector3 midPos = Vector3.Lerp (jPos, cPos, 0.5f);
					newBone.transform.position = midPos;

					newBone.transform.parent = j.transform;
					newBone.transform.localRotation = Quaternion.identity;

					float dist = Vector3.Distance (jPos, cPos);
					float boxLength = dist * 0.8f;
					newBone.transform.localScale = new Vector3 (newBone.transform.localScale.x, boxLength, newBone.transform.localScale.z);
				}
			}
		}



		public GameObject topClipEdge;
		public GameObject rightClipEdge;
		public GameObject bottomClipEdge;
		public GameObject leftClipEdge;
	}
}
