/*
 * Bundles optional debug output for one step (a log message, labelled spheres, a polyline and
 * boxes) with an optional colour. Visualise emits whichever parts are non-null and draws shapes to
 * last waitTime seconds. VisualisingIenumerator calls Visualise on each value its wrapped
 * enumerator yields.
 */
using System;
using VelriTo;
using UnityEngine;

/// <summary>
/// One labelled sphere; name is passed as the label to DebugDraw.Sphere, and size and position set
/// its extent.
/// </summary>
public struct DebugSphere {
    public string name;
    public float size;
    public Vector3 position;

    public DebugSphere(string name, float size, Vector3 position) {
        this.name = name;
        this.size = size;
        this.position = position;
    }
}

[Serializable]
public struct DebugVisualisationData {
    public string state;
    public DebugSphere[] debugSpheres;
    public Color? color;
    public bool? assertColor;
    public Vector3[] line;
    public Bounds[] boxes;

    public DebugVisualisationData(string state = null, DebugSphere[] debugSpheres = null, Color? color = null, bool? assertColor = null, Vector3[] line = null, Bounds[] boxes = null) {
        this.state = state;
        this.debugSpheres = debugSpheres;
        this.color = color;
        this.assertColor = assertColor;
        this.line = line;
        this.boxes = boxes;
    }

    public void Visualise(float waitTime) {
        // Colour precedence: a set assertColor overrides everything (true gives green, false gives
        // red); otherwise the given colour is used, or white if none. The result is written back
        // into this struct's color field.
        if (color == null) {
            color = Color.white;
        }

        if (assertColor != null) {
            color = assertColor.Value ? Color.green : Color.red;
        }

        if (line != null) {
            // Consecutive points are joined, so n points give n-1 segments, and a one-point array
            // draws nothing.
            for (int i = 0; i < line.Length - 1; i++) {
                Debug.DrawLine(line[i], line[i + 1], color.Value, waitTime);
            }
        }

        if (!string.IsNullOrEmpty(state)) {
            Debug.Log(state);
        }

        if (debugSpheres != null) {
            for (int i = 0; i < debugSpheres.Length; i++) {
                VelriTo.DebugDraw.Sphere(debugSpheres[i].position, debugSpheres[i].size, color.Value,
                    debugSpheres[i].name, waitTime);
            }
        }
        if (boxes != null) {
            for (int i = 0; i < boxes.Length; i++) {
                RandomUtils.DrawDebugLineBox(boxes[i],waitTime, color.Value);
            }
        }
    }
}
