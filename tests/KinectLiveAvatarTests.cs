/*
 * Feeds bodies to the Kinect body frame source one frame at a time and checks the avatar and the
 * KinectBodyOrientationSensor that follow them. The avatar copies joint rotations and hides while
 * its body is untracked or clipped at a side. The sensor stays on one body by TrackingId until
 * that body is lost. A tilted floor plane is undone, so the root lands on the floor and the spine
 * stands up. Deliver puts the same bodies and floor in for every frame and advances one
 * TrackingScene.FrameTime per frame, so frame counts set elapsed time.
 */
using System.Linq;
using ClinicalLayer;
using UnityEngine;
using Windows.Kinect;
using Xunit;

/// <summary>Host side for the Kinect tests: bodies in front of the sensor, one frame each.</summary>
static class KinectHost
{
    /// <summary>
    /// A floor plane whose normal points straight up, with W as the sensor's height, the same form
    /// the tilted-floor test builds; used when a test gives no floor of its own.
    /// </summary>
    public static readonly Windows.Kinect.Vector4 LevelFloor = new Windows.Kinect.Vector4 { Y = 1, W = 0.8f };

    public static void Deliver(int frames, params Body[] bodies) => Deliver(frames, LevelFloor, bodies);

    public static void Deliver(int frames, Windows.Kinect.Vector4 floor, Body[] bodies)
    {
        for (int i = 0; i < frames; i++)
        {
            KinectSensor.GetDefault().BodyFrameSource.PutFrame(bodies, floor);
            StandIn.Frame(TrackingScene.FrameTime);
        }
    }

    /// <summary>The joint's orientation turned by the angle about the sensor's z axis.</summary>
    public static void Turn(Body body, JointType joint, float angle)
    {
        var q = Quaternion.AngleAxis(angle, Vector3.forward);
        // Kinect orientations carry quaternion x, y, z, w in their X, Y, Z, W fields, so the Unity
        // quaternion copies across field by field.
        body.JointOrientations[joint] = new JointOrientation { Orientation = new Windows.Kinect.Vector4 { X = q.x, Y = q.y, Z = q.z, W = q.w } };
    }

    /// <summary>
    /// Both checks include inactive children and require every renderer to agree, so a model that
    /// is only partly shown counts as neither Shown nor Hidden.
    /// </summary>
    public static bool Shown(Component model) => model.GetComponentsInChildren<Renderer>(true).All(r => r.enabled);
    public static bool Hidden(Component model) => model.GetComponentsInChildren<Renderer>(true).All(r => !r.enabled);
}

public class KinectLiveAvatarTests : StandInTest
{
    /// <summary>
    /// Reads the z Euler angle of the right elbow's local rotation from the sensor's latest frame;
    /// for a turn made about z alone, this gives back the angle passed to Turn.
    /// </summary>
    static float ElbowAngle(KinectBodyOrientationSensor sensor)
    {
        sensor.GetLatestFrame(out var frame);
        return frame.jointFrames[(int)JointType.ElbowRight].jointRotLocal.eulerAngles.z;
    }

    [Fact]
    public void AvatarFollowsTheElbowAndHidesWhileTheBodyIsUntracked()
    {
        var scene = TrackingScene.Build();
        scene.avatar.createBoxSkeletonInStart = true;
        scene.body.IsTracked = false;
        KinectHost.Deliver(3, scene.body);
        Assert.True(KinectHost.Hidden(scene.avatar));

        scene.body.IsTracked = true;
        KinectHost.Turn(scene.body, JointType.ElbowRight, 60);
        // Twenty frames give the avatar time to settle; its upper-arm joint, found under its child
        // ElbowRight, must be within one degree of the 60-degree turn.
        KinectHost.Deliver(20, scene.body);
        Assert.True(KinectHost.Shown(scene.avatar));
        var upperArm = scene.avatar.jointsByChild[JointType.ElbowRight];
        Assert.InRange(Quaternion.Angle(upperArm.transform.localRotation, Quaternion.AngleAxis(60, Vector3.forward)), 0f, 1f);
        // Each joint that has a child gets one box named boxjoint, so the count of such joints
        // must equal the count of boxes.
        int bones = scene.avatar.GetComponentsInChildren<TrackedJoint>().Count(j => j.childJoint != null);
        Assert.Equal(bones, scene.avatar.GetComponentsInChildren<Transform>().Count(t => t.name == "boxjoint"));
    }

    [Fact]
    public void SensorKeepsItsFocusBodyByTrackingIdUntilItIsLost()
    {
        var scene = TrackingScene.Build();
        var first = new Body { IsTracked = true, TrackingId = 1 };
        var second = new Body { IsTracked = true, TrackingId = 2 };
        KinectHost.Turn(first, JointType.ElbowRight, 30);
        KinectHost.Turn(second, JointType.ElbowRight, 70);

        // With two tracked bodies the first one delivered becomes the focus, and reversing the
        // order on the next frame keeps it, because the focus follows TrackingId rather than array
        // position.
        KinectHost.Deliver(2, first, second);
        Assert.Equal(30, ElbowAngle(scene.sensor), 2);
        KinectHost.Deliver(1, second, first);
        Assert.Equal(30, ElbowAngle(scene.sensor), 2);

        first.IsTracked = false;
        // When the focus body is lost, that frame reports not tracking instead of switching at
        // once; only the next frame picks up the other body at 70 degrees, and the first body's
        // return does not take the focus back.
        KinectHost.Deliver(1, second, first);
        scene.sensor.GetLatestFrame(out var lost);
        Assert.False(lost.isTracking);
        KinectHost.Deliver(1, second, first);
        Assert.Equal(70, ElbowAngle(scene.sensor), 2);
        first.IsTracked = true;
        KinectHost.Deliver(1, first, second);
        Assert.Equal(70, ElbowAngle(scene.sensor), 2);
    }

    [Fact]
    public void ClippedSideHidesTheAvatarAndSoDoStoppedFrames()
    {
        var scene = TrackingScene.Build();
        KinectHost.Deliver(3, scene.body);
        Assert.True(KinectHost.Shown(scene.avatar));

        // A body clipped at a side, with another edge or not, counts as not tracked.
        scene.body.ClippedEdges = FrameEdges.Left | FrameEdges.Bottom;
        KinectHost.Deliver(2, scene.body);
        Assert.True(KinectHost.Hidden(scene.avatar));
        // Bottom alone is not a side, so the avatar shows again.
        scene.body.ClippedEdges = FrameEdges.Bottom;
        KinectHost.Deliver(2, scene.body);
        Assert.True(KinectHost.Shown(scene.avatar));

        // A lost body sends no frames; the model goes after 0.3 s without them.
        scene.avatar.disAppearWhenNoFrames = true;
        scene.body.IsTracked = false;
        // The first six untracked frames stay inside the 0.3 s allowance and the model stays
        // shown; the next six take it past that allowance.
        KinectHost.Deliver(6, scene.body);
        Assert.True(KinectHost.Shown(scene.avatar));
        KinectHost.Deliver(6, scene.body);
        Assert.True(KinectHost.Hidden(scene.avatar));
    }

    [Fact]
    public void TiltedFloorPlaneStillPutsTheRootOnTheFloorAndTheBodyUpright()
    {
        var scene = TrackingScene.Build();
        scene.avatar.moveRoot = true;
        // The sensor 1.2 m up, tilted 20 degrees down; the pelvis 0.91 m up, 2.5 m ahead, 0.3 m aside.
        float tilt = 20 * Mathf.Deg2Rad, height = 1.2f;
        // up and ahead are the tilted sensor's own axes in level coordinates. Dotting the level
        // pelvis offset (0.3, −0.29, 2.5) with them gives the point the sensor reports: Y =
        // −0.29·cos20° + 2.5·sin20° ≈ 0.583 and Z = 0.29·sin20° + 2.5·cos20° ≈ 2.448.
        var up = new Vector3(0, Mathf.Cos(tilt), Mathf.Sin(tilt));
        var ahead = new Vector3(0, -Mathf.Sin(tilt), Mathf.Cos(tilt));
        var pelvis = new Vector3(0.3f, 0.91f - height, 2.5f);
        scene.body.Joints[JointType.SpineBase] = new Windows.Kinect.Joint { Position = new CameraSpacePoint { X = pelvis.x, Y = Vector3.Dot(pelvis, up), Z = Vector3.Dot(pelvis, ahead) } };
        // The floor normal is world up as seen by the sensor, (0, cos20°, −sin20°), and W is the
        // sensor's 1.2 m height.
        var floor = new Windows.Kinect.Vector4 { Y = up.y, Z = ahead.y, W = height };
        // The person stands upright: the sensor sees every bone turned by its own pitch.
        var pitch = Quaternion.AngleAxis(-20, Vector3.right);
        foreach (JointType j in System.Enum.GetValues(typeof(JointType)))
            scene.body.JointOrientations[j] = new JointOrientation { Orientation = new Windows.Kinect.Vector4 { X = pitch.x, Y = pitch.y, Z = pitch.z, W = pitch.w } };

        KinectHost.Deliver(30, floor, new[] { scene.body });
        // The expected root keeps the pelvis's 0.3 aside, sits on the floor at height 0, and has
        // the 2.5 m ahead of the sensor as z −2.5.
        Assert.InRange(Vector3.Distance(scene.avatar.transform.position, new Vector3(0.3f, 0, -2.5f)), 0f, 0.01f);
        var spine = scene.avatar.jointsByChild[JointType.SpineMid];
        // With the tilt removed, the bone from the SpineMid parent joint to its child must point
        // within half a degree of straight up.
        Assert.InRange(Vector3.Angle(spine.childJoint.transform.position - spine.transform.position, Vector3.up), 0f, 0.5f);
    }
}
