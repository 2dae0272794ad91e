/*
 * Rebuilds a flat speech-bubble mesh: a rounded rectangle drawn as a triangle fan, with one vertex
 * pulled out to a tail point taken from tiiTarget. Update calls GetBubble once for the inside and,
 * when drawOutline is set, again for a larger outline, appends both into one MeshGenerationData
 * and swaps the result into meshFilter after destroying the previous mesh. GetBubble walks the
 * perimeter clockwise from the top, using GetCornerPolys for each rounded corner. tiiStartIndex is
 * shared state that persists across frames and between the inside and outline calls.
 */
using System.Collections.Generic;
using ElrovikMeshGeneration;
using VelriTo;
using UnityEngine;
using UnityEngine.Serialization;
using RandomUtils = VelriTo.RandomUtils;

[ExecuteInEditMode]
public class SpeechBubble : MonoBehaviour
{
    public enum Axises
    {
        X,
        Y,
        XY
    }
    public Transform tiiTarget;
    /// <summary>
    /// When set, GetBubble keeps the stored tiiStartIndex instead of searching for the perimeter
    /// vertex nearest the tail point.
    /// </summary>
    public bool lockTiiStart = false;
    /// <summary>
    /// At 0 each corner curve spans the whole half-side; at 1 every corner sample collapses onto
    /// the rectangle corner, giving square corners.
    /// </summary>
    [Range(0, 1)] public float cornerSize;
    public int cornerSteps = 3;
    public Vector2 outlineSize = Vector2.one * 0.2f;
    public float tiiOutlineBonus = 0.2f;


    /// <summary>
    /// x and y are half-extents of the bubble; z is the offset added along z to the inside bubble's
    /// vertices.
    /// </summary>
    public Vector3 size = new Vector3(1, 1, 1);
    public Color insideColor = Color.white;
    public Color outlineColor = Color.black;
    public bool drawOutline = true;

    [FormerlySerializedAs("mesh")]
    public MeshFilter meshFilter;
    [InspectorButton]
    Vector3 lastTiiPos = new Vector3(-100,-100,-100);
    int tiiStartIndex = 0;
    Color lastInsideColor;
    Color lastOutlineColor;

    void Update()
    {
        Vector3 targetLocalPos = RandomUtils.MultiplyAxises(tiiTarget.localPosition, 1, 1, 0);
        // In play mode the mesh is rebuilt only when the tail point or either color changed; in
        // edit mode it is rebuilt on every Update.
        if (Application.isPlaying && lastTiiPos == targetLocalPos && IsColorSame(insideColor, lastInsideColor) && IsColorSame(outlineColor, lastOutlineColor))
            return;
        lastTiiPos = targetLocalPos;
        lastInsideColor = insideColor;
        lastOutlineColor = outlineColor;
        MeshGenerationData data = new MeshGenerationData();
        data.AppendData(GetBubble(insideColor, size, targetLocalPos));

        // Only the inside bubble is shifted by size.z, because the outline is appended after this
        // loop and is left unshifted.
        for (int i = 0; i < data.verts.Count; i++)
        {
            data.verts[i] += Vector3.forward * size.z;
        }
        
        if (drawOutline)
            data.AppendData(GetBubble(outlineColor, size + (Vector3) outlineSize, targetLocalPos + targetLocalPos * tiiOutlineBonus));
        // The previous mesh is destroyed before the new one is assigned so rebuilds do not pile up
        // meshes; DestroyImmediate is used outside play mode, where Destroy is not allowed.
        if (Application.isPlaying)
            Destroy(meshFilter.mesh);
        else
            DestroyImmediate(meshFilter.sharedMesh);
        meshFilter.mesh = data.Mesh;



    }

    /// <summary>
    /// Exact per-channel comparison, so any float difference counts as a change and triggers a
    /// rebuild.
    /// </summary>
    bool IsColorSame(Color colA, Color colB)
    {
        return colA.a == colB.a && colA.r == colB.r && colA.b == colB.b && colA.g == colB.g;
    }

    /// <summary>
    /// Vertex 0 is the fan center at the origin, followed by the perimeter, giving 1 + 4 ×
    /// (cornerSteps + 2) vertices; with cornerSteps 3 that is 21.
    /// </summary>
    MeshGenerationData GetBubble(Color col, Vector3 size, Vector3 tiiPos)
    {
        MeshGenerationData data = new MeshGenerationData();
        var vertices = data.verts = new List<Vector3>();
        vertices.Add(Vector3.zero); // tii position
        Vector3 up = Vector3.up * size.y;
        Vector3 down = Vector3.down * size.y;
        Vector3 left = Vector3.left * size.x;
        Vector3 right = Vector3.right * size.x;
        vertices.Add(up);
        //Up to right
        vertices.AddRange(GetCornerPolys(up + right, up + right * cornerSize, right + up * cornerSize));
        vertices.Add(right);
        //Right to down
        vertices.AddRange(GetCornerPolys(down + right, right + down * cornerSize, down + right * cornerSize));
        vertices.Add(down);
        //Down to left
        vertices.AddRange(GetCornerPolys(down + left, down + left * cornerSize, left + down * cornerSize));
        vertices.Add(left);
        //Left to up
        vertices.AddRange(GetCornerPolys(left + up, left + up * cornerSize, up + left * cornerSize)); 



        // The search starts from the distance of the current tiiStartIndex and switches only to a
        // strictly closer vertex, so ties keep the earlier choice; while the index is still 0, the
        // center stays chosen if the tail point is nearer the origin than every perimeter vertex.
        if (!lockTiiStart)
        {
        // TII position 
        float closestDistance = Vector3.Distance(vertices[tiiStartIndex], tiiPos);
        for (int i = 1; i < vertices.Count; i++) // first is tii position
        {
            float dist = (vertices[i] - tiiPos).magnitude;
            if (dist < closestDistance)
            {
                tiiStartIndex = i;
                closestDistance = dist;
            }
        }
        }

        // The chosen vertex, normally a perimeter one, is moved onto the tail point, stretching
        // the outline into a tail while vertex 0 stays the fan hub.
        vertices[tiiStartIndex] = tiiPos;
        int vertexCount = vertices.Count;
        data.tris = new List<int>(vertices.Count * 3);
        
        // Each triangle joins a perimeter vertex, the next one and the center, so n vertices give
        // n - 1 triangles including the closing one.
        for (int i = 1; i < vertexCount - 1; i++)
        {
            data.tris.AddMultiple(i, i + 1, 0);


        }
        // Closes the fan from the last perimeter vertex back to vertex 1, with the same winding as
        // the loop's triangles.
        data.tris.AddMultiple(1, 0, vertexCount - 1);

        //VERY IMPORTANT TRIANGLE ORDER
        data.colors = new List<Color>();
        // One forward normal and one copy of col per vertex, so both lists match the vertex count.
        data.normals = new List<Vector3>(vertices.Count);
        for (int i = 0; i < vertices.Count; i++)
        {
            data.normals.Add(Vector3.forward);
            data.colors.Add(col);
        }
        return data;
    }

    /// <summary>
    /// Draws blue debug lines between consecutive vertices without closing the loop; time -1
    /// selects the overload without a duration.
    /// </summary>
    void DrawVertices(List<Vector3> vertices, float time = -1)
    {
        for (int i = 0; i < vertices.Count - 1; i++)
        {
            if(time == -1)
                Debug.DrawLine(vertices[i], vertices[i + 1], Color.blue);
            else
                Debug.DrawLine(vertices[i], vertices[i + 1], Color.blue, time);
        }
    }

    /// <summary>
    /// Half of size on x and y, each multiplied by its factor, with z dropped.
    /// </summary>
    Vector3 MulSize(int xMul, int yMul)
    {
        var half = size / 2;
        return Mul(new Vector3(half.x, half.y, 0), xMul, yMul);
    }

    /// <summary>
    /// The two-argument Vector3 constructor sets z to 0, so the input's z is discarded.
    /// </summary>
    Vector3 Mul(Vector3 input, float xMul, float yMul)
    {
        return new Vector3(input.x * xMul, input.y * yMul);
    }

    /// <summary>
    /// Samples a quadratic Bezier from start to end with corner as the control point, then appends
    /// end, giving cornerSteps + 1 points; with cornerSteps 3, t is 0, 1/3 and 2/3, and with
    /// cornerSteps 0 only end is returned.
    /// </summary>
    List<Vector3> GetCornerPolys(Vector3 corner, Vector3 start, Vector3 end)
    {
        List<Vector3> list = new List<Vector3>();
        // i is a float, so i / cornerSteps is a fractional step rather than integer division.
        for (float i = 0; i < cornerSteps; i++)
        {
            float t = i / cornerSteps;

            list.Add(Vector3.Lerp(Vector3.Lerp(start, corner, t)
                , Vector3.Lerp(corner, end, t)
                , t));
        }
        list.Add(end);
        return list;
    }

}
