using System.Linq;
using ClinicalLayer;
using UnityEngine;
using Windows.Kinect;
using Xunit;

/// <summary>J7: choosing the joints a move scores.</summary>
public class ClinicalJointChoiceTests : StandInTest
{
    static readonly int Elbow = (int)JointType.ElbowRight;

    static JointType[] Scored(bool[] ignored) =>
        Enumerable.Range(0, 25).Where(j => !ignored[j]).Select(j => (JointType)j).ToArray();

    [Fact]
    public void TheMovedJointsAndClickedJointsBecomeTheJointsTheMoveScores()
    {
        var scene = TrackingScene.Build();
        scene.Run(0.5f);
        var avatar = scene.avatar;
        var arm = avatar.jointsByChild[JointType.ElbowRight];
        var knee = avatar.jointsByChild[JointType.KneeLeft];
        Assert.Equal(Color.grey, knee.colorableMeshes[0].material.color);
        Assert.All(avatar.GetIgnoredJoints(), Assert.True);
        var move = ClinicalTestMoves.Record(scene, "raise", TrackingScene.ArmCycle);
        new GameObject("move properties").AddComponent<ClinicalMovePropertiesControl>();

        // Joints that stay within 10 degrees are ignored: only the raised upper arm is scored.
        move.SetIgnoredJointsForAllFrames(move.CalculateMovedJoints(10f));
        Assert.Equal(new[] { JointType.ElbowRight }, Scored(move.GetFrame(move.lenghtInFrames - 1).ignoredJoints));
        avatar.SetIgnoredJoints(move.GetFrame(0).ignoredJoints, true);
        Assert.Equal(Color.green, arm.colorableMeshes[0].material.color);
        Assert.Equal(Color.grey, knee.colorableMeshes[0].material.color);

        // Clicking a joint toggles it.
        knee.Clicked();
        Assert.Equal(TrackedJointState.WillBeTracked, knee.state);
        Assert.Equal(Color.blue, knee.colorableMeshes[0].material.color);
        move.SetIgnoredJointsForAllFrames(avatar.GetIgnoredJoints());
        Assert.Equal(new[] { JointType.ElbowRight, JointType.KneeLeft }, Scored(move.GetFrame(7).ignoredJoints));
        arm.Clicked();
        Assert.Equal(TrackedJointState.Ignored, arm.state);
        Assert.Equal(new[] { JointType.KneeLeft }, Scored(avatar.GetIgnoredJoints()));
    }

    [Fact]
    public void MovedJointsAreMeasuredFromFrameZeroOverTheCuttingToolsRoundedRange()
    {
        var move = ClinicalTestMoves.Arm(30, i => i < 20 ? 0 : 60);
        var control = new GameObject("move properties").AddComponent<ClinicalMovePropertiesControl>();
        Assert.False(move.CalculateMovedJoints(10f)[Elbow]);

        control.cuttingTool = control.gameObject.AddComponent<CuttingTool>();
        control.cuttingTool.activeStartFrame = 2.4f;
        control.cuttingTool.activeEndFrame = 19.4f;
        Assert.True(move.CalculateMovedJoints(10f)[Elbow]);
        // The end frame rounds to 20 and is part of the range.
        control.cuttingTool.activeEndFrame = 19.6f;
        Assert.False(move.CalculateMovedJoints(10f)[Elbow]);
        Assert.True(move.CalculateMovedJoints(70f)[Elbow]);
    }
}
