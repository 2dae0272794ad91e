// Starts the tracking scene on the stand-in engine and runs one job from the command line.
using System;
using System.IO;
using ClinicalLayer;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Debug.printToConsole = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
        // A missing first argument picks the usage branch, and each command also needs its exact
        // argument count, so "track" without a file prints the usage and returns 1.
        switch (args.Length > 0 ? args[0] : "")
        {
            case "record" when args.Length == 3:
                var scene = TrackingScene.Build();
                // About half a second of frames (15 steps of TrackingScene.FrameTime) runs before
                // the job, so the person's clock is already near 0.5 s when the job starts.
                scene.Run(0.5f);
                // The right upper arm is the joint the move scores.
                scene.avatar.jointsByChild[Windows.Kinect.JointType.ElbowRight].Clicked();
                // The move takes the output file's name without folder or extension, so
                // "out/arm.clinicalMove" gives "arm".
                scene.recorder.StartRecording(Path.GetFileNameWithoutExtension(args[1]), scene.avatar);
                // float.Parse uses the current culture and throws on text that is not a number,
                // before the file is written.
                scene.Run(float.Parse(args[2]));
                scene.recorder.StopRecording();
                File.WriteAllText(args[1], scene.recorder.currentlyRecording.ToJSON());
                Console.WriteLine("Recorded " + scene.recorder.currentlyRecording.lenghtInFrames + " frames to " + args[1]);
                return 0;
            case "track" when args.Length == 2:
                scene = TrackingScene.Build();
                scene.Run(0.5f);
                scene.tracker.StartTrackingMove(ClinicalMove.CreateFromJson(File.ReadAllText(args[1])));
                // Three arm cycles: 6 s, or about 180 frames.
                scene.Run(3 * TrackingScene.ArmCycle);
                Console.WriteLine(scene.cyclesText.text);
                var score = scene.tracker.CalculateLastRepeatError();
                Console.WriteLine("Average deviation: " + score.avgDeviationAngle.ToString("0.00") + " degrees over " + score.frameSpecificDeviationAngles.Length + " move frames");
                return 0;
            case "bvh" when args.Length == 3:
                // The shipped mapping file is the importer's Resources asset.
                StandIn.RegisterResource("BVHJointMapping", new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "BVHJointMapping.txt"))));
                var move = BVHImporter.ImportAndConvertToMove(args[1]);
                File.WriteAllText(args[2], move.ToJSON());
                // "0.##" drops needless decimals: 30 prints "30", 29.97 prints "29.97".
                Console.WriteLine("Imported " + move.lenghtInFrames + " frames at " + move.frameRate.ToString("0.##") + " fps to " + args[2]);
                return 0;
            default:
                Console.WriteLine("usage: record <out.clinicalMove> <seconds> | track <move file> | bvh <in.bvh> <out.clinicalMove>");
                return 1;
        }
    }
}
