/*
 * Covers the VelriTo visual and timing tools. DebugDraw shapes expire after a set time or a single
 * frame, and the DebugVisualisationRecorder keeps copies of each frame's shapes and steps through
 * them. Floating notifications and a step-by-step visualising enumerator come next. The fitted
 * grid, list and world-scale layouts place their children. Tweens, delayed actions and stopwatch
 * stats run as StandIn advances time. Drawn shapes sit under DebugDraw.TrashParent, and several
 * checks read them back from there or by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriTo;
using Xunit;

public class MiviRixToolTests : StandInTest
{
    [Fact]
    public void DebugDrawShapesVanishAndRecorderStepsThroughThem()
    {
        var recorder = new GameObject("recorder").AddComponent<DebugVisualisationRecorder>();
        new GameObject("cam") { tag = "MainCamera" }.AddComponent<Camera>();
        Vector3.zero.ShowNotification("hi", 2, Color.yellow);
        var cube = DebugDraw.Cube(Vector3.one, 0.5f, Color.green, "box", 0.5f);
        var ball = DebugDraw.Sphere(Vector3.zero, 1, Color.red, "ball");
        var odd = DebugDraw.Sphere(Vector3.zero, 1, Color.red, "odd", -1, sillinessMode: DebugDraw.SillinessMode.RandomColor);
        // Lifetimes: the cube's final 0.5 keeps it for half a second, the ball with none lasts one
        // frame, and the −1 given to odd, rod and late keeps them past the half-second run.
        var rod = DebugDraw.Cylinder(Vector3.zero, new Vector3(0, 0, 4), Color.blue, "rod", -1).transform;
        Assert.Equal((DebugDraw.TrashParent, Color.green), (cube.transform.parent, cube.GetComponent<MeshRenderer>().material.color));
        // A cylinder from (0,0,0) to (0,0,4) sits at its midpoint with y scale 2, half its length,
        // because Unity's cylinder mesh is two units tall, and its up axis points along z.
        Assert.Equal((new Vector3(0, 0, 2), 2f, 1f), (rod.position, rod.localScale.y, (float)Math.Round(rod.up.z, 4)));
        Assert.NotEqual(Color.red, odd.GetComponent<MeshRenderer>().material.color);
        StandIn.Frame();
        // Shapes get no collider, and the ball still exists after the frame in which it was drawn.
        Assert.Equal((false, true), (cube.GetComponent<Collider>() != null, (bool)ball));
        StandIn.Frame();
        DebugDraw.Cube(Vector3.zero, 1, Color.white, "late", -1);
        Assert.Equal((false, true), ((bool)ball, (bool)cube));
        StandIn.Run(0.5f);
        Assert.Equal((false, true), ((bool)cube, odd && rod));
        // CreatePrimitive with false builds a cube without a collider that shares the cached cube
        // mesh.
        var plain = PrimitiveHelper.CreatePrimitive(PrimitiveType.Cube, false);
        Assert.Equal((null, PrimitiveHelper.GetPrimitiveMesh(PrimitiveType.Cube)), (plain.GetComponent<Collider>(), plain.GetComponent<MeshFilter>().mesh));

        var frames = recorder.recordedVisualisations;
        // Only frames that had drawings are keyed: 0 holds the first batch, and 2 holds the late
        // cube.
        Assert.Equal(new[] { 0, 2 }, frames.Keys);
        // The recorded notification is a copy of the finished one.
        Assert.Equal("hi", frames[0].GetComponentInChildren<Text>(true).text);
        recorder.OnInspectorGUI();
        Assert.True(frames[0].gameObject.activeSelf);
        // Each NextStep moves one frame number, and frame 1 has nothing, so two calls take the
        // view from 0 to 2.
        recorder.NextStep();
        recorder.NextStep();
        recorder.OnInspectorGUI();
        Assert.Equal((false, true), (frames[0].gameObject.activeSelf, frames[2].gameObject.activeSelf));
        Assert.StartsWith("late", frames[2].GetChild(0).name);
        // A hidden frame keeps its copies, the notification too.
        StandIn.Frame();
        // Frame 0 keeps five copies: the notification, cube, ball, odd and rod.
        Assert.Equal(5, frames[0].childCount);
    }

    /// <summary>
    /// Step one holds a sphere with assertColor off, which is drawn red; step two holds nothing.
    /// </summary>
    static IEnumerator<DebugVisualisationData> Steps()
    {
        yield return new DebugVisualisationData("one", new[] { new DebugSphere("s1", 1, Vector3.zero) }, assertColor: false);
        yield return new DebugVisualisationData("two");
    }

    [Fact]
    public void NotificationsAndVisualisingSteps()
    {
        var logs = Mivi.Logs();
        var lost = Vector3.zero.ShowNotification("lost", 1, Color.white);
        // With no MainCamera a notification logs an error but still returns an object, and that
        // object outlives the others below.
        Assert.Contains("Error: Tried to show notifications but no Main Camera", logs);
        new GameObject("cam") { tag = "MainCamera" }.AddComponent<Camera>();
        var note = Vector3.zero.ShowNotification("hi", 2, Color.yellow);
        Assert.Equal("hi", note.GetComponentInChildren<Text>().text);
        var steps = new VisualisingIenumerator(Steps(), 0.5f);
        Assert.True(steps.MoveNext());
        StandIn.Run(1);
        // One second into its two-second life, the notification has risen to between 0.3 and 0.7
        // above its start.
        Assert.InRange(note.transform.position.y, 0.3f, 0.7f);
        // Step one is neither drawn nor logged on the first MoveNext, only on the next one.
        Assert.DoesNotContain("Log: one", logs);
        Assert.True(steps.MoveNext());
        var sphere = DebugDraw.TrashParent.GetChild(0).gameObject;
        Assert.Equal(Color.red, sphere.GetComponent<MeshRenderer>().material.color);
        Assert.Contains("Log: one", logs);
        StandIn.Run(1.1f);
        // By then the notification and the sphere are both gone.
        Assert.Equal((false, false, true), ((bool)note, (bool)sphere, (bool)lost));
        Assert.True(steps.MoveNext());
        StandIn.Run(0.6f);
        // After the last step and its 0.5 s delay, the enumerator ends.
        Assert.False(steps.MoveNext());
        var quad = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, new Vector3(1, 1, 0), Vector3.up }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
        new GameObject("viz").AddComponent<ActionTaskHandler>().StartSomeCoroutine(quad.VisualiseFuckOutOfMesh(1));
        // Each note is named by its triangle-corner index and placed at that corner's vertex.
        StandIn.Run(0.3f);
        // Triangle corner 5 is vertex 3.
        Assert.Equal(Vector3.up, GameObject.Find("note: 5").transform.position);
    }

    [Fact]
    public void GridListAndScaleLayoutsPlaceTheirChildren()
    {
        var grid = Mivi.Go("grid", null, true);
        var items = Enumerable.Range(0, 5).Select(i => (RectTransform)Mivi.Go("cell", grid.transform, true).transform).ToList();
        // The grandchild of the first cell must not be fetched: fitted holds only the five direct
        // children.
        Mivi.Go("deep", items[0], true);
        var layout = grid.AddComponent<FittedGridLayout>();
        grid.SetActive(true);
        layout.SendMessage("FetchChilds");
        Assert.Equal(items, layout.fitted);
        layout.Layout();
        // With five cells the layout reports 2 rows and gives each cell a third of the width and
        // height; cell 4 spans 1/3 to 2/3 on both axes.
        Assert.Equal((2, new Vector2(1 / 3f, 1 / 3f), new Vector2(2 / 3f, 2 / 3f)), (layout.rows, items[4].anchorMin, items[4].anchorMax));
        layout.goTopToDown = true;
        layout.Layout();
        // Top-to-down filling reorders the cells to 0, 2, 4, 1, 3 and puts cell 2 at x from 1/3
        // and y from 0.667 to 1.
        Assert.Equal(new[] { 0, 2, 4, 1, 3 }, layout.fitted.Select(f => items.IndexOf(f)));
        Assert.Equal((1 / 3f, 1f, 0.667f), (items[2].anchorMin.x, items[2].anchorMax.y, (float)Math.Round(items[2].anchorMin.y, 3)));
        layout.goTopToDown = false;
        layout.Layout(new[] { new[] { items[0], items[1] }, new[] { items[2] } });
        // With explicit rows, the cell alone in the second row still takes a half-width column, at
        // x 0 to 0.5 and y 0.5 to 1.
        Assert.Equal((new Vector2(0, 0.5f), new Vector2(0.5f, 1)), (items[2].anchorMin, items[2].anchorMax));

        var spawner = Mivi.Add<ListSpawner>(grid);
        spawner.MakeStaticList(new List<string> { "a", "b" });
        var rows = spawner.listItems.ToList();
        Assert.Equal(new[] { "a", "b" }, rows.Select(r => r.GetComponentInChildren<Text>().text));
        // Static rows get a LayoutElement with a minimum height of 25, and a scrollable list
        // throws NotImplementedException.
        Assert.Equal(25f, rows[0].GetComponent<LayoutElement>().minHeight);
        spawner.settings.scrollable = true;
        Assert.Throws<NotImplementedException>(() => spawner.MakeStaticList(new List<string> { "c" }));

        var scaled = Mivi.Add<KeepWorldScaleOnAxises>(grid);
        scaled.locks = new KeepWorldScaleOnAxises.Locks { X = true };
        (grid.transform.localScale, scaled.transform.localPosition) = (Vector3.one * 2, Vector3.one);
        scaled.SendMessage("Get");
        grid.transform.localScale = Vector3.one * 4;
        scaled.SendMessage("Apply");
        // Get records the scales under a parent of scale 2. Once the parent goes to 4, Apply keeps
        // the locked x at the same world size, 1 × 2 = 0.5 × 4, and leaves y and z at 1. The local
        // position ends at zero.
        Assert.Equal((new Vector3(0.5f, 1, 1), Vector3.zero), (scaled.transform.localScale, scaled.transform.localPosition));
    }

    [Fact]
    public void TweensInvokeActionAndStopwatchStatsRunOnTime()
    {
        var logs = Mivi.Logs();
        var tween = Mivi.Go("mover").AddComponent<TweenPosition>();
        (tween.to, tween.duration, tween.doOnStart) = (new Vector3(10, 0, 0), 1, true);
        tween.transform.position = Vector3.one;
        tween.gameObject.SetActive(true);
        int ticks = 0, once = 0, n = 0;
        InvokeAction.Invoke(() => ticks++, 0.25f, true, false);
        // The first action repeats every 0.25 s. The second runs once when its condition first
        // holds after 0.3 s, and its handler object is then destroyed.
        var onceHandler = InvokeAction.Invoke(() => Time.time > 0.3f, () => once++, false, false);
        MiviRix.StopwatchStats.TryBeginInterval("work", false);
        MiviRix.StopwatchStats.TryEndInterval();
        float f = 0, pong = 0;
        bool done = false, wobble = true;
        var w = Vector3.zero;
        var (mover, target) = (new GameObject("a").transform, new GameObject("b").transform);
        target.rotation = Quaternion.Euler(0, 90, 0);
        tween.StartCoroutine(TweenValue.Tween(0, 10, 1, x => f = x, null, () => done = true));
        tween.StartCoroutine(TweenValue.TweenTransform2MatchPosNRot(mover, target, 1));
        // The cumulator reaches the 7 its source gives, and its finishing action then multiplies
        // it by 10, which gives the 70 checked below.
        tween.StartCoroutine(TweenValue.IntengerCumulator(3, () => 7, x => n = x, () => n *= 10));
        tween.StartCoroutine(TweenValue.PingPongFader(x => pong = x, 1, 0, 10));
        tween.StartCoroutine(TweenValue.Wobbler(Vector3.zero, Vector3.one, 0.25f, x => w = x, () => w, () => wobble));
        StandIn.Run(0.5f);
        Assert.Equal((5f, 2, 1, false), ((float)Math.Round(tween.transform.position.x, 1), ticks, once, (bool)onceHandler));
        // StopwatchStats logs the interval with the number of calls during the frame and the
        // interval's name.
        Assert.Contains(logs, l => l.Contains("ms, calls during frame:1 work "));
        Assert.Equal((5f, 5f, 70, false), ((float)Math.Round(f), (float)Math.Round(pong), n, done));
        Assert.NotEqual(Vector3.zero, w);
        (target.position, wobble) = (Vector3.up * 2, false);
        StandIn.Run(0.6f);
        // Ticks reach 4 by 1.1 s, and the one-shot action stays at 1.
        Assert.Equal((new Vector3(10, 0, 0), 4, 1), (tween.transform.position, ticks, once));
        Assert.Equal((10f, true, Vector3.up * 2, Vector3.zero), (f, done, mover.position, w));
        Assert.InRange(Quaternion.Angle(target.rotation, mover.rotation) + Math.Abs(pong - 1), 0, 0.7f);
    }
}
