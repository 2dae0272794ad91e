/*
 * Checks how body frames reach their consumers. A BodyFrameBroadcaster draws from the live sensor
 * or from the repeater, depending on its BroadcastMode, and holds a single subscription that each
 * new one replaces. A MoveRecorder in FromNetwork mode records the frames a BodyFrameReceiver is
 * handed as bytes. CountingBroadcaster counts every NewFrameAvailable call, and FramesOver steps
 * the TrackingScene and returns only the growth of that count, so each assertion sees just the
 * frames from its own steps.
 */
using System.Linq;
using ClinicalLayer;
using UnityEngine;
using Windows.Kinect;
using Xunit;

/// <summary>A broadcaster that counts the frames reaching it (its own NewFrameAvailable is empty).</summary>
public class CountingBroadcaster : BodyFrameBroadcaster
{
    public int frames;
    public override void NewFrameAvailable() => frames++;
}

public class KinectFrameSourceTests : StandInTest
{
    static int FramesOver(TrackingScene scene, CountingBroadcaster broadcaster, int steps)
    {
        int before = broadcaster.frames;
        for (int i = 0; i < steps; i++) scene.Step();
        return broadcaster.frames - before;
    }

    /// <summary>
    /// Wires the broadcaster to the scene's sensor and repeater and loads the repeater with a
    /// 60-frame move at 30 fps of 25 empty joints, so the repeater has frames to hand out; playback
    /// only begins once Play is called.
    /// </summary>
    static CountingBroadcaster Broadcaster(TrackingScene scene)
    {
        var broadcaster = new GameObject("broadcaster").AddComponent<CountingBroadcaster>();
        broadcaster.liveBodySource = scene.sensor;
        broadcaster.reBroadcastSource = scene.repeater;
        var move = new ClinicalMove { frameRate = 30 };
        move.SetFrames(Enumerable.Repeat(new BodyOrientationFrame { jointFrames = new JointFrame[25] }, 60).ToArray());
        scene.repeater.SetMoveToPlay(move);
        return broadcaster;
    }

    [Fact]
    public void BroadcasterTakesFramesOnlyFromTheSourceOfItsMode()
    {
        var scene = TrackingScene.Build();
        var broadcaster = Broadcaster(scene);
        broadcaster.autoStart = true;
        // Before anything plays, the default mode takes one sensor frame per step: 3 steps give 3
        // frames.
        Assert.Equal(3, FramesOver(scene, broadcaster, 3));

        broadcaster.currentBroadcastMode = BroadcastMode.Rebroadcast;
        // In Rebroadcast mode sensor frames are ignored, and the repeater has not been started, so
        // nothing arrives until Play.
        Assert.Equal(0, FramesOver(scene, broadcaster, 3));
        scene.repeater.Play();
        Assert.Equal(3, FramesOver(scene, broadcaster, 3));

        broadcaster.currentBroadcastMode = BroadcastMode.Live;
        Assert.Equal(3, FramesOver(scene, broadcaster, 3));
    }

    [Fact]
    public void UtilizerHoldsOneSubscriptionAtATime()
    {
        var scene = TrackingScene.Build();
        var broadcaster = Broadcaster(scene);
        scene.repeater.Play();
        // The repeater is playing and the sensor delivers every step, so if two subscriptions fed
        // the broadcaster, three steps would give six frames; three shows that only one
        // subscription survives Resub and SubscribeTo(null).
        broadcaster.SubscribeTo(scene.sensor);
        broadcaster.SendMessage("Resub");
        broadcaster.SubscribeTo(null);
        Assert.Equal(3, FramesOver(scene, broadcaster, 3));

        broadcaster.SubscribeTo(scene.repeater);
        // Unsubscribing from the source that was just subscribed leaves none, so no frames arrive
        // at all.
        broadcaster.UnSubscribeFrom(scene.repeater);
        Assert.Equal(0, FramesOver(scene, broadcaster, 3));
    }

    [Fact]
    public void RecorderTakesTheFramesAReceiverHandsOut()
    {
        var receiver = new GameObject("receiver").AddComponent<BodyFrameReceiver>();
        var recorder = new GameObject("MoveRecorder").AddComponent<MoveRecorder>();
        recorder.networkBodySource = receiver;
        recorder.currentRecordingSourceMode = RecordingSourceMode.FromNetwork;
        // One Frame lets the receiver and recorder start before recording begins.
        StandIn.Frame();
        recorder.StartRecording("remote");

        var sent = new BodyOrientationFrame { jointFrames = new JointFrame[25], rootPosition = new Vector3(1, 0, -2), isTracking = true };
        sent.jointFrames[(int)JointType.ElbowRight] = new JointFrame(Quaternion.AngleAxis(40, Vector3.forward));
        // The network side, which is not written, would hand the receiver these bytes.
        receiver.SendMessage("SetJointData", sent.ToBytes(BodyOrientationFrameQuality.High));
        receiver.SendMessage("SetJointData", sent.ToBytes(BodyOrientationFrameQuality.High));
        recorder.StopRecording();

        var move = recorder.currentlyRecording;
        // Two SetJointData messages give two recorded frames, and the elbow rotation comes through
        // the High-quality byte form within 0.01 degrees.
        Assert.Equal(2, move.lenghtInFrames);
        Assert.Equal(sent.rootPosition, move.GetFrame(1).rootPosition);
        Assert.InRange(Quaternion.Angle(move.GetFrame(1).jointFrames[(int)JointType.ElbowRight].jointRotLocal, sent.jointFrames[(int)JointType.ElbowRight].jointRotLocal), 0f, 0.01f);
    }
}
