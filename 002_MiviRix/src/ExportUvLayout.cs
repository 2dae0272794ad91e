/*
 * Renders a mesh's UV layout as red triangle outlines on a 512x512 texture and saves it as a PNG
 * one folder above the Assets folder. Export walks the index buffer three entries at a time. It
 * maps each corner's UV to pixels and draws the three edges with DrawLine. With debugVisualize on,
 * a numbered PNG is also written after each edge.
 */
using VelriTo;
using ElrovikMeshGeneration;
using UnityEngine;
using System.IO;
using System;
using UnityObject = UnityEngine.Object;

public class ExportUvLayout : MonoBehaviour
{
    public MeshFilter meshFilter;
    public bool debugVisualize;
    [InspectorButton]
    public void Export()
    {
        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }

        int textureWidth = 512, textureHeight = 512;

        Texture2D mytex = new Texture2D(textureWidth, textureHeight);

        Mesh mesh = meshFilter.sharedMesh;
        for (int i = 0; i < mesh.triangles.Length / 3; i++)
        {
            int index = i * 3;
            DrawLine(mytex, GetPixelCoordWithTriangleIndex(mesh, new IntVector2(textureWidth, textureHeight), index), GetPixelCoordWithTriangleIndex(mesh, new IntVector2(textureWidth, textureHeight), index + 1), Color.red);
            if (debugVisualize)
                Export(mytex, "" + (index));
            DrawLine(mytex, GetPixelCoordWithTriangleIndex(mesh, new IntVector2(textureWidth, textureHeight), index), GetPixelCoordWithTriangleIndex(mesh, new IntVector2(textureWidth, textureHeight), index + 2), Color.red);
            if (debugVisualize)
                Export(mytex, "" + (index + 1));
            DrawLine(mytex, GetPixelCoordWithTriangleIndex(mesh, new IntVector2(textureWidth, textureHeight), index + 1), GetPixelCoordWithTriangleIndex(mesh, new IntVector2(textureWidth, textureHeight), index + 2), Color.red);
            if (debugVisualize)
                Export(mytex, "" + (index + 2));
        }
        Export(mytex);
        DestroyImmediate(mytex);
    }
    static string Export(Texture2D txr, string suffix = "")
    {
        txr.Apply();
        var bytes = txr.EncodeToPNG();
        var filename = Application.dataPath + "/../savedUvLayout" + suffix + ".png";
        Debug.Log(filename);
        File.WriteAllBytes(filename, bytes);
        return filename;
    }
    /// <summary>
    /// triangleIndex is a position in the index buffer, not a triangle number. The vertex it names
    /// is looked up in mesh.uv and scaled by the resolution, so UV (0.5, 0.25) on 512x512 becomes
    /// pixel (256, 128).
    /// </summary>
    private Vector2 GetPixelCoordWithTriangleIndex(Mesh mesh, IntVector2 resolution, int triangleIndex)
    {
        Vector2 uvCoord;
        try
        {
            uvCoord = mesh.uv[mesh.triangles[triangleIndex]];
        }
        catch(Exception e)
        {
            throw e;
        }
        return new Vector2(resolution.x * uvCoord.x, resolution.y * uvCoord.y);
    }

    public static void DrawLine(Texture2D tex, Vector2 p1, Vector2 p2, Color col)
    {
        Vector2 t = p1;
        // frac is one over the segment length, so each step moves about one pixel. From (0,0) to
        // (3,4) the length is 5, so ctr goes 0, 0.2 … 1, and the loop stops once the truncated
        // point equals (3,4).
        float frac = 1 / Mathf.Sqrt(Mathf.Pow(p2.x - p1.x, 2) + Mathf.Pow(p2.y - p1.y, 2));
        float ctr = 0;


        while ((int)t.x != (int)p2.x || (int)t.y != (int)p2.y)
        {

            t = Vector2.Lerp(p1, p2, ctr);
            ctr += frac;
            tex.SetPixel((int)t.x, (int)t.y, col);
        }
    }
}
