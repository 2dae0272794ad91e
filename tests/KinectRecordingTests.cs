/*
 * Records moves from a TrackingScene through MoveRecorder and checks what they hold. The checks
 * cover the frame count, the root position and joint rotations taken from the live sensor frames,
 * and which joints are scored. Both the JSON form and the byte form must give back the same move.
 * The second test sets the two timing modes side by side. With alterFPS off, the recorder takes
 * one frame per frame the sensor delivers. With it on, it samples at its own frameRate.
 */
using System.Linq;
using ClinicalLayer;
using UnityEngine;
using Windows.Kinect;
using Xunit;

public class KinectRecordingTests : StandInTest
{
    static void Steps(TrackingScene scene, int frames)
    {
        for (int i = 0; i < frames; i++) scene.Step();
    }

    [Fact]
    public void RecordedMoveKeepsItsFramesThroughBothFileFormats()
    {
        var scene = TrackingScene.Build();
        Steps(scene, 5);
        // Clicking the elbow joint before recording against the avatar marks it, and it then
        // becomes the only joint that is not ignored in the copies.
        scene.avatar.jointsByChild[JointType.ElbowRight].Clicked();
        scene.recorder.StartRecording("raise", scene.avatar);
        Steps(scene, 30);
        scene.recorder.StopRecording();
        var move = scene.recorder.currentlyRecording;
        Assert.Equal(30, move.lenghtInFrames);
        scene.sensor.GetLatestFrame(out var live);
        var lastArm = live.jointFrames[(int)JointType.ElbowRight].jointRotLocal;
        // The first recorded elbow differs from the last live one by at least 20 degrees; matching
        // the copies' frame 29 against the last live frame therefore also shows that they keep
        // frame order.
        Assert.InRange(Quaternion.Angle(move.GetFrame(0).jointFrames[(int)JointType.ElbowRight].jointRotLocal, lastArm), 20f, 180f);

        foreach (var copy in new[] { ClinicalMove.CreateFromJson(move.ToJSON()), new ClinicalMove(move.ToBytes(move.clipQuality)) })
        {
            Assert.Equal("raise", copy.moveName);
            Assert.Equal(30, copy.lenghtInFrames);
            var last = copy.GetFrame(29);
            Assert.InRange(Quaternion.Angle(last.jointFrames[(int)JointType.ElbowRight].jointRotLocal, lastArm), 0f, 0.01f);
            Assert.Equal(live.rootPosition, last.rootPosition);
            // The spine base, which the sensor does not rotate, stays at the identity.
            Assert.Equal(Quaternion.identity, last.jointFrames[(int)JointType.SpineBase].jointRotLocal);
            Assert.True(last.isTracking);
            Assert.Equal(new[] { (int)JointType.ElbowRight }, Enumerable.Range(0, 25).Where(j => !last.ignoredJoints[j]));
        }
    }

    [Fact]
    public void RecorderTakesDeliveredFramesOrSamplesAtItsFrameRate()
    {
        var scene = TrackingScene.Build();
        Steps(scene, 5);
        scene.recorder.StartRecording("dropped");
        Steps(scene, 5);
        // An abandoned recording leaves nothing behind: the next recording counts only its own
        // frames.
        scene.recorder.AbandonRecording();
        Steps(scene, 5);

        // alterFPS off: one frame per frame the sensor delivers; a lost body delivers none.
        scene.recorder.StartRecording("delivered");
        Steps(scene, 10);
        scene.body.IsTracked = false;
        Steps(scene, 10);
        scene.recorder.StopRecording();
        var move = scene.recorder.currentlyRecording;
        // Ten tracked steps give ten frames, the ten untracked steps add none, and the move keeps
        // 30 fps.
        Assert.Equal((10, 30f), (move.lenghtInFrames, move.frameRate));
        Assert.All(move.GetFrames(), f => Assert.True(f.isTracking));
        // Without a reference body only the right wrist is scored.
        Assert.Equal(new[] { (int)JointType.WristRight }, Enumerable.Range(0, 25).Where(j => !move.GetFrame(0).ignoredJoints[j]));

        // alterFPS on: sampled at frameRate, whether or not frames arrive.
        scene.recorder.alterFPS = true;
        scene.recorder.frameRate = 10;
        scene.recorder.StartRecording("sampled");
        Steps(scene, 30);
        scene.recorder.StopRecording();
        // The range allows one extra sample at the edge of the run. The body is still untracked
        // from before, so every sample is marked not tracking.
        Assert.InRange(scene.recorder.currentlyRecording.lenghtInFrames, 10, 11);
        Assert.Equal(10f, scene.recorder.currentlyRecording.frameRate);
        Assert.All(scene.recorder.currentlyRecording.GetFrames(), f => Assert.False(f.isTracking));
    }
}
