// The host's part for the tracking scene: builds the GameObjects the scene holds, stands a person
// in front of the Kinect stand-in and steps frames.
using System.Collections.Generic;
using ClinicalLayer;
using UnityEngine;
using UnityEngine.UI;
using Windows.Kinect;

public class TrackingScene
{
    /// <summary>Parent of each joint in the Kinect skeleton, and where it stands in T-pose.</summary>
    public static readonly Dictionary<JointType, (JointType parent, Vector3 position)> Skeleton = new Dictionary<JointType, (JointType, Vector3)>
    {
        { JointType.SpineBase, (JointType.SpineBase, new Vector3(0, 1, 0)) },
        { JointType.SpineMid, (JointType.SpineBase, new Vector3(0, 1.25f, 0)) },
        { JointType.SpineShoulder, (JointType.SpineMid, new Vector3(0, 1.45f, 0)) },
        { JointType.Neck, (JointType.SpineShoulder, new Vector3(0, 1.5f, 0)) },
        { JointType.Head, (JointType.Neck, new Vector3(0, 1.65f, 0)) },
        { JointType.ShoulderLeft, (JointType.SpineShoulder, new Vector3(-0.2f, 1.45f, 0)) },
        { JointType.ElbowLeft, (JointType.ShoulderLeft, new Vector3(-0.45f, 1.45f, 0)) },
        { JointType.WristLeft, (JointType.ElbowLeft, new Vector3(-0.7f, 1.45f, 0)) },
        { JointType.HandLeft, (JointType.WristLeft, new Vector3(-0.78f, 1.45f, 0)) },
        { JointType.HandTipLeft, (JointType.HandLeft, new Vector3(-0.86f, 1.45f, 0)) },
        { JointType.ThumbLeft, (JointType.WristLeft, new Vector3(-0.74f, 1.45f, 0.04f)) },
        { JointType.ShoulderRight, (JointType.SpineShoulder, new Vector3(0.2f, 1.45f, 0)) },
        { JointType.ElbowRight, (JointType.ShoulderRight, new Vector3(0.45f, 1.45f, 0)) },
        { JointType.WristRight, (JointType.ElbowRight, new Vector3(0.7f, 1.45f, 0)) },
        { JointType.HandRight, (JointType.WristRight, new Vector3(0.78f, 1.45f, 0)) },
        { JointType.HandTipRight, (JointType.HandRight, new Vector3(0.86f, 1.45f, 0)) },
        { JointType.ThumbRight, (JointType.WristRight, new Vector3(0.74f, 1.45f, 0.04f)) },
        { JointType.HipLeft, (JointType.SpineBase, new Vector3(-0.1f, 0.95f, 0)) },
        { JointType.KneeLeft, (JointType.HipLeft, new Vector3(-0.1f, 0.5f, 0)) },
        { JointType.AnkleLeft, (JointType.KneeLeft, new Vector3(-0.1f, 0.08f, 0)) },
        { JointType.FootLeft, (JointType.AnkleLeft, new Vector3(-0.1f, 0.02f, 0.1f)) },
        { JointType.HipRight, (JointType.SpineBase, new Vector3(0.1f, 0.95f, 0)) },
        { JointType.KneeRight, (JointType.HipRight, new Vector3(0.1f, 0.5f, 0)) },
        { JointType.AnkleRight, (JointType.KneeRight, new Vector3(0.1f, 0.08f, 0)) },
        { JointType.FootRight, (JointType.AnkleRight, new Vector3(0.1f, 0.02f, 0.1f)) },
    };

    /// <summary>
    /// 30 steps per second; each Step moves both the person's clock and the engine's by this much.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>Seconds the person takes to raise the right arm and lower it again.</summary>
    public const float ArmCycle = 2f;
    /// <summary>How far, in degrees, the person raises the right arm.</summary>
    public float armReach = 90f;

    /// <summary>
    /// The only body the sensor sees: PoseArm rewrites three right-arm orientations every Step, and
    /// all other joints keep the unrotated orientation the Body constructor gives them.
    /// </summary>
    public Body body = new Body { IsTracked = true, TrackingId = 7 };
    public BodySourceManager manager;
    public KinectBodyOrientationSensor sensor;
    public ModelControllerFollow avatar;
    public MoveRecorder recorder;
    public MoveRepeater repeater;
    public MoveRepeatTracker tracker;
    public Text cyclesText;
    /// <summary>
    /// The person's clock starts at 0 and is never reset, so a later Run carries on where the last
    /// one stopped; after the 0.5 s warm-up the arm is near 45 degrees.
    /// </summary>
    float personTime;

    /// <summary>
    /// One TrackedJoint per joint, in the skeleton's hierarchy; a joint with several bones gets an
    /// extra TrackedJoint of its own type for each further bone, as a rig would.
    /// </summary>
    public static GameObject BuildRig(string name)
    {
        var root = new GameObject(name);
        var joints = new Dictionary<JointType, TrackedJoint>();
        foreach (var pair in Skeleton)
        {
            // Every joint built from Skeleton gets a MeshRenderer as its one colourable mesh; the
            // extra joints made below get none.
            var joint = new GameObject(pair.Key.ToString()).AddComponent<TrackedJoint>();
            joint.thisType = pair.Key;
            joint.colorableMeshes = new Renderer[] { joint.gameObject.AddComponent<MeshRenderer>() };
            joint.transform.position = pair.Value.position;
            // Parenting to the parent's first TrackedJoint makes the GameObject tree mirror
            // Skeleton.
            joint.transform.SetParent(pair.Key == JointType.SpineBase ? root.transform : joints[pair.Value.parent].transform);
            joints[pair.Key] = joint;
            if (pair.Key == JointType.SpineBase) continue;
            var parent = joints[pair.Value.parent];
            // A parent that already has a child gets a further joint of its own type for this
            // bone: Neck takes SpineShoulder's first joint, then ShoulderLeft and ShoulderRight
            // each get a "SpineShoulder to ..." joint; SpineBase, WristLeft and WristRight do the
            // same for the hips and thumbs.
            if (parent.childJoint != null)
            {
                parent = new GameObject(parent.name + " to " + pair.Key).AddComponent<TrackedJoint>();
                parent.thisType = pair.Value.parent;
                parent.transform.position = Skeleton[pair.Value.parent].position;
                // The extra joint is not put in joints, so later lookups still find the first
                // TrackedJoint of that type.
                parent.transform.SetParent(joints[pair.Value.parent].transform);
            }
            parent.childJoint = joint;
        }
        return root;
    }

    public static TrackingScene Build()
    {
        var scene = new TrackingScene();
        scene.manager = new GameObject("BodySourceManager").AddComponent<BodySourceManager>();

        var bone = GameObject.CreatePrimitive(PrimitiveType.Cube);
        bone.SetActive(false);
        var sensorObject = new GameObject("Kinect sensor");
        var rotAdjuster = new GameObject("rotAdjuster").transform;
        rotAdjuster.SetParent(sensorObject.transform);
        var posAdjuster = new GameObject("posAdjuster").transform;
        posAdjuster.SetParent(rotAdjuster);
        var posRef = new GameObject("posRef").transform;
        posRef.SetParent(posAdjuster);
        BuildRig("sensor rig").transform.SetParent(rotAdjuster);
        // The adjuster fields are set after AddComponent returns, so anything the component does
        // inside AddComponent cannot see them yet.
        scene.sensor = sensorObject.AddComponent<KinectBodyOrientationSensor>();
        scene.sensor.rotAdjuster = rotAdjuster;
        scene.sensor.posAdjuster = posAdjuster;
        scene.sensor.posRef = posRef;
        scene.sensor.bonePrefab = bone;

        var avatar = BuildRig("avatar");
        avatar.AddComponent<Animation>();
        avatar.AddComponent<RigAdjusterForKinect>();
        avatar.AddComponent<JointHighlightMeshManager>();
        scene.avatar = avatar.AddComponent<ModelControllerFollow>();
        scene.avatar.autoLive = true;
        scene.avatar.onlyVisibleWhenTracked = true;
        scene.avatar.leftHandAnim = avatar.GetComponent<Animation>();

        scene.recorder = new GameObject("MoveRecorder").AddComponent<MoveRecorder>();
        // The recorder reads from the sensor; the avatar is passed in only when Program starts a
        // recording.
        scene.recorder.sensorSource = scene.sensor;

        var reference = BuildRig("reference");
        scene.repeater = reference.AddComponent<MoveRepeater>();
        // A second ModelControllerFollow, tied to the repeater through repeaterToFollow, drives
        // the reference rig.
        var referenceFollow = reference.AddComponent<ModelControllerFollow>();
        referenceFollow.repeaterToFollow = scene.repeater;

        new GameObject("JointComplianceBars").AddComponent<RectTransform>().gameObject.AddComponent<JointComplianceBars>();
        scene.cyclesText = new GameObject("cycles").AddComponent<Text>();
        scene.tracker = new GameObject("MoveRepeatTracker").AddComponent<MoveRepeatTracker>();
        scene.tracker.bodySource = scene.sensor;
        scene.tracker.liveBody = scene.avatar;
        scene.tracker.currentCycleNumberText = scene.cyclesText;
        scene.tracker.heatGraph = new GameObject("heat graph").AddComponent<RectTransform>().gameObject.AddComponent<HeatGraphNewUI>();
        return scene;
    }

    /// <summary>
    /// The person raises the right arm sideways to armReach degrees and lowers it at an even pace,
    /// once per ArmCycle.
    /// </summary>
    public void PoseArm(float time)
    {
        // This is a triangle wave. The distance from time/ArmCycle to the nearest whole number
        // lies in 0..0.5, and doubling and scaling it gives 0..armReach. With 90 degrees, t = 0
        // gives 0, t = 0.5 gives 45, t = 1 gives 90, t = 1.5 gives 45 and t = 2 gives 0 again.
        float angle = 2 * armReach * Mathf.Abs(time / ArmCycle - Mathf.FloorToInt(time / ArmCycle + 0.5f));
        // A turn about the z axis keeps the arm in the x-y plane, where Skeleton lays both arms
        // out along x.
        var q = Quaternion.AngleAxis(angle, Vector3.forward);
        var orientation = new JointOrientation { Orientation = new Windows.Kinect.Vector4 { X = q.x, Y = q.y, Z = q.z, W = q.w } };
        // ElbowRight, the joint Program selects, and the two joints below it get the same
        // rotation; ShoulderRight keeps the identity.
        body.JointOrientations[JointType.ElbowRight] = orientation;
        body.JointOrientations[JointType.WristRight] = orientation;
        body.JointOrientations[JointType.HandRight] = orientation;
    }

    /// <summary>The sensor sees the person, then the engine runs one frame.</summary>
    public void Step()
    {
        // Posing with personTime before advancing it makes the first frame show the arm lowered at
        // angle 0.
        PoseArm(personTime);
        personTime += FrameTime;
        // The frame goes in before the engine frame runs, so a reader can acquire it then;
        // AcquireLatestFrame clears it, so each pose is handed out once.
        KinectSensor.GetDefault().BodyFrameSource.PutFrame(new[] { body }, new Windows.Kinect.Vector4 { Y = 1, W = 0.8f });
        StandIn.Frame(FrameTime);
    }

    public void Run(float seconds)
    {
        // Float steps of 1/30 s: 2 seconds gives about 60 Steps, possibly one more from rounding,
        // and 0 or fewer seconds gives none.
        for (float t = 0; t < seconds; t += FrameTime) Step();
    }
}
