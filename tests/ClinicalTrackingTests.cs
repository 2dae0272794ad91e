using System.IO;
using System.Linq;
using ClinicalLayer;
using UnityEngine;
using UnityEngine.UI;
using Windows.Kinect;
using Xunit;

/// <summary>J4: tracking and scoring repeats of a move.</summary>
public class ClinicalTrackingTests : StandInTest
{
    static bool Greenish(Color c) => c.g > 0.8f && c.r < 0.2f;

    [Fact]
    public void TrackingCountsRepeatsShowsComplianceAndScoresTheLastRepeat()
    {
        var scene = TrackingScene.Build();
        scene.Run(0.5f);
        var move = ClinicalTestMoves.Record(scene, "raise", TrackingScene.ArmCycle);
        var indicator = new GameObject("indicator").AddComponent<MeshRenderer>();
        scene.tracker.trackingIndicator = indicator.gameObject;
        var bodyMesh = new GameObject("body mesh").AddComponent<MeshFilter>();
        bodyMesh.mesh = new Mesh();
        scene.avatar.gameObject.AddComponent<VertexColorJointHighlighter>().bodyMesh = bodyMesh;
        var progress = new GameObject("progress").AddComponent<PlayerProgressMoverExample>();
        progress.tracker = scene.tracker;
        progress.showDebugData = true;
        progress.frameproglog = new GameObject("frames").AddComponent<Text>();
        progress.normalizedproglog = new GameObject("normalized").AddComponent<Text>();

        scene.tracker.StartTrackingMove(ClinicalMove.CreateFromJson(move.ToJSON()));
        scene.Run(3 * TrackingScene.ArmCycle - TrackingScene.FrameTime);
        // One more frame with body mesh vertices on the right upper arm and the left thigh.
        var arm = scene.avatar.jointsByChild[JointType.ElbowRight];
        var thigh = scene.avatar.jointsByChild[JointType.KneeLeft];
        bodyMesh.mesh.vertices = new[]
        {
            Vector3.Lerp(arm.transform.position, arm.childJoint.transform.position, 0.5f),
            Vector3.Lerp(thigh.transform.position, thigh.childJoint.transform.position, 0.5f),
        };
        scene.Step();

        Assert.Equal("Cycles competed: 3", scene.cyclesText.text);
        Assert.True(scene.tracker.trackingAcquired);
        Assert.True(Greenish(indicator.material.color));
        Assert.Equal(move.lenghtInFrames, scene.tracker.heatGraph.cells.Count);
        Assert.True(Greenish(scene.tracker.heatGraph.cells[Mathf.RoundToInt(scene.tracker.currentFrame)].color));
        // Only the right upper arm is scored: it shows green, the rest grey or no bar.
        Assert.True(Greenish(arm.colorableMeshes[0].material.color));
        Assert.Equal(Color.grey, thigh.colorableMeshes[0].material.color);
        Assert.True(Greenish(bodyMesh.mesh.colors[0]));
        Assert.Equal(Color.grey, bodyMesh.mesh.colors[1]);
        var bars = Object.FindObjectOfType<JointComplianceBars>().bars;
        Assert.Equal(25, bars.Count);
        Assert.Equal(new[] { JointType.ElbowRight }, bars.Where(b => b.gameObject.activeSelf).Select(b => (JointType)bars.IndexOf(b)));
        Assert.True(Greenish(bars[(int)JointType.ElbowRight].color));
        // Progress deltas stay positive across the wraps, one move frame per engine frame.
        var deltas = progress.frameproglog.text.Split('\n').Where(l => l.Trim() != "").Select(float.Parse).ToList();
        Assert.InRange(deltas.Count, 48, 49);
        Assert.All(deltas, d => Assert.InRange(d, 0f, 6f));
        Assert.InRange(deltas.Average(), 0.8f, 1.2f);

        var score = scene.tracker.CalculateLastRepeatError();
        Assert.Equal(move.lenghtInFrames, score.frameSpecificDeviationAngles.Length);
        Assert.InRange(score.avgDeviationAngle, 0f, 2f);

        // Worse repeats, the arm raised only halfway, score higher where the move's arm is up
        // (its 15th frame: the recording starts with the arm halfway up) and the same where it is
        // down (its 45th); two of them average the same as one.
        scene.armReach = 45f;
        scene.Run(2 * TrackingScene.ArmCycle);
        var worse = scene.tracker.CalculateLastRepeatError();
        Assert.InRange(score.frameSpecificDeviationAngles[15], 0f, 0.2f);
        Assert.InRange(worse.frameSpecificDeviationAngles[15], 1.7f, 2f);
        Assert.InRange(worse.frameSpecificDeviationAngles[45], 0f, 0.2f);
        Assert.True(worse.avgDeviationAngle > score.avgDeviationAngle + 0.3f);
        Assert.Equal(worse.frameSpecificDeviationAngles.Average(), worse.avgDeviationAngle, 0.001f);
    }

    [Fact]
    public void ARepeaterCanBeTheLiveSourceAndTheAttachedRepeaterFollowsTheTracker()
    {
        var move = ClinicalTestMoves.Arm(31, i => 90f * Mathf.Sin(Mathf.PI * i / 30f));
        var player = new GameObject("player").AddComponent<MoveRepeater>();
        player.SetMoveToPlay(move);
        var reference = TrackingScene.BuildRig("reference");
        var referenceRepeater = reference.AddComponent<MoveRepeater>();
        var referenceBody = reference.AddComponent<ModelControllerFollow>();
        referenceBody.repeaterToFollow = referenceRepeater;
        var tracker = new GameObject("tracker").AddComponent<MoveRepeatTracker>();
        tracker.bodySource = player;
        tracker.referenceBody = referenceBody;
        tracker.currentCycleNumberText = new GameObject("cycles").AddComponent<Text>();
        StandIn.Frame(1f / 30f);
        var given = ClinicalTestMoves.Arm(5, i => 0);
        given.angleComparingStrictness = 12f;

        // The reference body's repeater has nothing to play yet.
        tracker.StartTrackingMove(given);
        Assert.False(tracker.trackingActive);

        // Its clip is tracked, with the strictness of the move given.
        referenceRepeater.SetMoveToPlay(move);
        tracker.StartTrackingMove(given);
        Assert.Same(move, tracker.currentlyTrackingMove);
        Assert.Equal(12f, tracker.maxError);
        Assert.Equal(PlayBackMode.Manual, referenceRepeater.currentPlayBackMode);
        player.Play();
        StandIn.Run(2.5f, 1f / 30f);

        Assert.Equal("Cycles competed: 2", tracker.currentCycleNumberText.text);
        Assert.InRange(tracker.currentFrame, player.currentFrameNumber - 2, player.currentFrameNumber);
        Assert.Equal(Mathf.RoundToInt(tracker.currentFrame), referenceRepeater.currentFrameNumber);
    }

    [Fact]
    public void MoveSelectorTracksTheChosenFileAndReloadsTheLevelOnCancel()
    {
        var path = Path.Combine(ClinicalTestMoves.NewFolder(), "raise.clinicalMove");
        File.WriteAllText(path, ClinicalTestMoves.Arm(10, i => i).ToJSON());
        MoveRepeatTracker tracker = null;
        int builds = 0;
        StandIn.RegisterScene("tracking", () =>
        {
            builds++;
            new GameObject("file browser").AddComponent<FileBrowserManager>();
            tracker = new GameObject("tracker").AddComponent<MoveRepeatTracker>();
            new GameObject("selector").AddComponent<MoveSelectorExample>().tracker = tracker;
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("tracking");
        StandIn.Run(0.1f);
        var first = tracker;

        FileBrowserManager.instance.Cancel();
        StandIn.Run(0.1f);
        Assert.Equal(2, builds);
        Assert.True(first == null);
        Assert.False(tracker.trackingActive);

        FileBrowserManager.instance.Choose(path);
        StandIn.Run(0.1f);
        Assert.True(tracker.trackingActive);
        Assert.Equal(10, tracker.currentlyTrackingMove.lenghtInFrames);
    }
}
