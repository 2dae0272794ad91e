using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClinicalLayer;
using UnityEngine;
using Xunit;

/// <summary>J5: recognising moves.</summary>
public class ClinicalRecognizerTests : StandInTest
{
    [Fact]
    public void SpaceLoadsTheGestureFilesAndACompletedCycleRewindsEveryTracker()
    {
        var scene = TrackingScene.Build();
        scene.Run(0.5f);
        var twice = ClinicalTestMoves.Record(scene, "raise twice", 2 * TrackingScene.ArmCycle);
        var once = new ClinicalMove { moveName = "raise" };
        once.SetFrames(twice.GetFrames().Take(61).ToArray());
        Utils.savedMovesFolder = ClinicalTestMoves.NewFolder();
        var gestures = Directory.CreateDirectory(Path.Combine(Utils.savedMovesFolder, "gestures")).FullName;
        File.WriteAllBytes(Path.Combine(gestures, "raise.move"), once.ToBytes(BodyOrientationFrameQuality.High));
        File.WriteAllBytes(Path.Combine(gestures, "raise twice.move"), twice.ToBytes(BodyOrientationFrameQuality.High));
        File.WriteAllText(Path.Combine(gestures, "raise.move.meta"), "fileFormatVersion: 2");
        var trackers = new MoveRepeatTracker[3];
        for (int i = 0; i < 3; i++) trackers[i] = new GameObject("tracker " + i).AddComponent<MoveRepeatTracker>();
        var recognizer = new GameObject("recognizer").AddComponent<MoveRecognizer>();
        recognizer.trackers = trackers;
        recognizer.gesturesFolder = "gestures";
        recognizer.liveBody = scene.avatar;
        scene.Step();
        Assert.All(trackers, t => Assert.False(t.gameObject.activeSelf));

        StandIn.Press(KeyCode.Space);
        scene.Step();
        StandIn.Release(KeyCode.Space);
        var active = trackers.Where(t => t.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "raise", "raise twice" }, active.Select(t => t.currentlyTrackingMove.moveName).OrderBy(n => n));
        Assert.All(active, t => Assert.True(t.trackingActive));
        var longer = active.Single(t => t.currentlyTrackingMove.moveName == "raise twice");

        var recognized = new List<(string move, float longerFrame)>();
        Application.LogCallback listen = (message, trace, type) =>
        {
            if (message.StartsWith("Recognized")) recognized.Add((message, longer.currentFrame));
        };
        Application.logMessageReceived += listen;
        scene.Run(TrackingScene.ArmCycle + 0.3f);
        Application.logMessageReceived -= listen;

        // The one-cycle move is recognised; the longer one's tracker, halfway, starts over.
        var (move, longerFrame) = Assert.Single(recognized);
        Assert.Equal("Recognized raise!", move);
        Assert.InRange(longerFrame, 40f, 61f);
        Assert.InRange(longer.currentFrame, 0f, 12f);
    }
}
