using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClinicalLayer;
using UnityEngine;
using Windows.Kinect;
using Xunit;

/// <summary>J3: playing a move back.</summary>
public class ClinicalPlaybackTests : StandInTest
{
    static readonly int Elbow = (int)JointType.ElbowRight;

    static MoveRepeater Repeater(ClinicalMove move, PlayBackMode mode)
    {
        var repeater = new GameObject("repeater").AddComponent<MoveRepeater>();
        repeater.currentPlayBackMode = mode;
        repeater.SetMoveToPlay(move);
        return repeater;
    }

    [Fact]
    public void JuryRigPlaysTheAppFilesClipOnTheReferenceRig()
    {
        var move = ClinicalTestMoves.Arm(31, i => 3f * i);
        Utils.appFilesPath = ClinicalTestMoves.NewFolder();
        File.WriteAllText(Path.Combine(Utils.appFilesPath, "arm.clinicalMove"), move.ToJSON());
        var scene = TrackingScene.Build();
        scene.repeater.juryRig = true;
        scene.repeater.juryRigClip = "arm.clinicalMove";

        scene.Run(0.5f);

        var follow = scene.repeater.GetComponent<ModelControllerFollow>();
        Assert.Equal(FollowMode.Recording, follow.currentFollowMode);
        Assert.True(scene.repeater.playing);
        Assert.InRange(scene.repeater.currentFrameNumber, 13, 15);
        // The reference rig's right shoulder turns the upper arm to the played frame's rotation.
        var target = move.GetFrame(scene.repeater.currentFrameNumber).jointFrames[Elbow].jointRotLocal;
        Assert.InRange(Quaternion.Angle(follow.jointsByChild[JointType.ElbowRight].transform.localRotation, target), 0f, 6f);
    }

    [Fact]
    public void MoveFilesKeepTheFramesAndFillMissingRateAndStrictness()
    {
        var move = ClinicalTestMoves.Arm(4, i => 20f * i, 60f);
        move.moveName = "raise";
        move.angleComparingStrictness = 12f;
        move.GetFrame(2).ignoredJoints[Elbow] = true;

        // The legacy ".move" bytes carry name and frames; rate and strictness become 30.
        var legacy = new ClinicalMove(move.ToBytes(BodyOrientationFrameQuality.High));
        // The ".clinicalMove" JSON keeps everything.
        var json = ClinicalMove.CreateFromJson(move.ToJSON());
        foreach (var read in new[] { legacy, json })
        {
            Assert.Equal("raise", read.moveName);
            Assert.Equal(4, read.lenghtInFrames);
            Assert.Equal(new Vector3(3, 0, 0), read.GetFrame(3).rootPosition);
            Assert.True(Quaternion.Angle(ClinicalTestMoves.ArmRotation(60), read.GetFrame(3).jointFrames[Elbow].jointRotLocal) < 0.01f);
            Assert.True(read.GetFrame(2).ignoredJoints[Elbow]);
            Assert.False(read.GetFrame(1).ignoredJoints[Elbow]);
            Assert.True(read.GetFrame(0).isTracking);
        }
        Assert.Equal((30f, 30f), (legacy.frameRate, legacy.angleComparingStrictness));
        Assert.Equal((60f, 12f), (json.frameRate, json.angleComparingStrictness));

        // A file from before the rate and strictness were saved falls back to 30 for both.
        move.angleComparingStrictness = 0;
        var old = ClinicalMove.CreateFromJson(move.ToJSON().Replace("\"frameRate\"", "\"unknownField\""));
        Assert.Equal((30f, 30f), (old.frameRate, old.angleComparingStrictness));
    }

    [Fact]
    public void AutomaticPlaybackStepsByTimeAndWrapsWhileManualFramesStayInBounds()
    {
        var repeater = Repeater(ClinicalTestMoves.Arm(10, i => i), PlayBackMode.Automatic);
        repeater.Play();
        var seen = new List<int>();
        for (int i = 0; i < 14; i++)
        {
            StandIn.Frame(0.05f);
            seen.Add(repeater.currentFrameNumber);
        }
        // 30 fps at 20 frames a second: 1.5 move frames per engine frame; past the clip's
        // 1/3 s the time wraps to frame 0.
        Assert.Equal(new[] { 1, 3, 4, 6, 7, 9, 0, 1, 3, 4, 6, 7, 9, 0 }, seen);
        StandIn.Frame(0.05f);
        // Stop rewinds, so playing again starts from the first frame.
        repeater.Stop();
        repeater.Play();
        StandIn.Frame(0.05f);
        Assert.Equal(1, repeater.currentFrameNumber);

        repeater.currentPlayBackMode = PlayBackMode.Manual;
        repeater.SetFrame(6);
        StandIn.Frame(0.05f);
        Assert.Equal(6, repeater.currentFrameNumber);
        repeater.SetTime(0.2f);
        Assert.Equal(6, repeater.currentFrameNumber);
        // A frame past the end is refused; the time it set wraps on the next frame.
        repeater.SetFrame(12);
        Assert.Equal(6, repeater.currentFrameNumber);
        StandIn.Frame(0.05f);
        Assert.Equal(0, repeater.currentFrameNumber);

        // At a rate changed from the clip's, a set frame is timed at that rate, so playing on
        // from it does not jump back, and the clip plays to its end before wrapping.
        repeater.currentPlayBackMode = PlayBackMode.Automatic;
        repeater.frameRate = 15;
        repeater.SetFrame(4);
        StandIn.Frame(0.01f);
        Assert.Equal(4, repeater.currentFrameNumber);
        StandIn.Run(0.35f, 0.05f);
        Assert.Equal(9, repeater.currentFrameNumber);
    }

    [Fact]
    public void EditPreviewLoopsInsideTheCuttingToolRange()
    {
        var control = new GameObject("properties").AddComponent<ClinicalMovePropertiesControl>();
        control.cuttingTool = control.gameObject.AddComponent<CuttingTool>();
        control.cuttingTool.activeStartFrame = 4;
        control.cuttingTool.activeEndFrame = 8;
        var repeater = Repeater(ClinicalTestMoves.Arm(20, i => i), PlayBackMode.EditPreview);
        repeater.Play();
        var seen = new List<int>();
        for (int i = 0; i < 30; i++)
        {
            StandIn.Frame(1f / 30f);
            seen.Add(repeater.currentFrameNumber);
            Assert.InRange(repeater.currentFrameNumber, 0, 8);
        }
        Assert.Equal(4, seen.Skip(10).Min());
        Assert.Equal(repeater.currentFrameNumber / 20f, control.cuttingTool.playingPosition, 0.05f);
        // At another rate the position still follows the frame.
        repeater.frameRate = 15;
        StandIn.Frame(1f / 30f);
        Assert.Equal(repeater.currentFrameNumber / 20f, control.cuttingTool.playingPosition, 0.05f);
    }

    [Fact]
    public void LoadClipReadsLegacyMoveFilesThroughWww()
    {
        var folder = ClinicalTestMoves.NewFolder();
        var path = Path.Combine(folder, "arm move.move");
        File.WriteAllBytes(path, ClinicalTestMoves.Arm(12, i => i).ToBytes(BodyOrientationFrameQuality.High));
        var repeater = new GameObject("repeater").AddComponent<MoveRepeater>();
        // A rate set before the load gives way to the clip's 30 fps.
        repeater.frameRate = 60;

        repeater.LoadClip(path);
        StandIn.Run(0.2f, 1f / 30f);
        Assert.Equal(12, repeater.currentlyPlayingBack.lenghtInFrames);
        Assert.True(repeater.playing);
        Assert.InRange(repeater.currentFrameNumber, 5, 6);

        // Any other file is refused.
        var errors = new List<string>();
        Application.LogCallback listen = (message, trace, type) => { if (type == LogType.Error) errors.Add(message); };
        Application.logMessageReceived += listen;
        File.Copy(path, Path.Combine(folder, "arm.json"));
        repeater.LoadClip(Path.Combine(folder, "arm.json"));
        Application.logMessageReceived -= listen;
        Assert.Null(repeater.currentlyPlayingBack);
        Assert.Contains("Support for this old crap is gone!", errors);
    }
}
