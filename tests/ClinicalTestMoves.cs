using System;
using System.IO;
using System.Linq;
using ClinicalLayer;
using UnityEngine;
using Windows.Kinect;

/// <summary>Moves and folders the clinical tests share.</summary>
public static class ClinicalTestMoves
{
    /// <summary>
    /// A tracked move whose right upper arm (the bone ending at ElbowRight), the only joint it
    /// scores, rotates to angle(frame) degrees around forward; the root moves one unit along x
    /// per frame.
    /// </summary>
    public static ClinicalMove Arm(int frames, Func<int, float> angle, float frameRate = 30f)
    {
        var move = new ClinicalMove { moveName = "arm", frameRate = frameRate };
        var list = new BodyOrientationFrame[frames];
        for (int i = 0; i < frames; i++)
        {
            list[i].jointFrames = Enumerable.Repeat(new JointFrame(Quaternion.identity), 25).ToArray();
            list[i].jointFrames[(int)JointType.ElbowRight] = new JointFrame(ArmRotation(angle(i)));
            list[i].rootPosition = new Vector3(i, 0, 0);
            list[i].ignoredJoints = Enumerable.Repeat(true, 25).ToArray();
            list[i].ignoredJoints[(int)JointType.ElbowRight] = false;
            list[i].isTracking = true;
        }
        move.SetFrames(list);
        return move;
    }

    public static Quaternion ArmRotation(float angle) => Quaternion.AngleAxis(angle, Vector3.forward);

    /// <summary>
    /// Records the person in the running tracking scene for the given seconds, as Program does:
    /// the right upper arm is the joint the move scores.
    /// </summary>
    public static ClinicalMove Record(TrackingScene scene, string name, float seconds)
    {
        var arm = scene.avatar.jointsByChild[JointType.ElbowRight];
        if (arm.ignored) arm.Clicked();
        scene.recorder.StartRecording(name, scene.avatar);
        scene.Run(seconds);
        scene.recorder.StopRecording();
        return scene.recorder.currentlyRecording;
    }

    public static string NewFolder()
    {
        var path = Path.Combine(Path.GetTempPath(), "clinical-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }
}
