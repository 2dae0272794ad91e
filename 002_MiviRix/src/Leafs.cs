/*
 * Generates a mesh of leaf quads, one per source point, taken either from the vertices of the mesh
 * first found on this MeshFilter or from stacked rings. Each point is pulled toward the local
 * origin by a factor between minDist and 1. Leaf then builds its quad, with the top scaled by
 * leafDirectionChange at the point's relative height. The point's distance, divided by the largest
 * distance, goes into the red vertex colour. ReDraw runs at Start, and every frame when
 * updateRedraw is set.
 */
using System.Collections.Generic;
using UnityEngine;
using ElrovikMeshGeneration;
using VelriTo;

[RequireComponent(typeof(MeshFilter))]
public class Leafs : MonoBehaviour
{
    public enum LeafGeneratingModeType { UseExsistingMesh, Spherical}

    public LeafGeneratingModeType mode;
    public float leafHalfSize = 0.08f;
    public float bottomOffSetting = 0.06f;
    public float randomness = 0.08f;
    public float minDist = 0.2f;
    public AnimationCurve leafDirectionChange;
    public Vector3 upDirection = new Vector3(0f, 1f, 0f);

    [Header("Spherical mode settings")]
    public Vector3 direction;
    public float diameter = 1f;
    public int rows = 16;
    public int lines = 16;
    public bool halfSpherical = false;

    public bool updateRedraw = false;
    [Header("Debug stuff")]
    public bool randomDistance = true;

    void Start()
    {
        ReDraw();
    }
    void Update()
    {
        if (updateRedraw)
        {
            ReDraw();
        }
    }

    [HideInInspector]
    public Mesh oldMesh;
    [ContextMenu("Redraw")]
    private void ReDraw()
    {
        Vector3[] verts;
        int vertsCount = 0;
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        float maxYPos = 0;
        if (mode == LeafGeneratingModeType.UseExsistingMesh)
        {
            //use component's local space as center pos

            if (oldMesh == null)
                oldMesh = meshFilter.mesh;
            verts = oldMesh.vertices;
            vertsCount = verts.Length;
            //get max yPos

            for (int i = 0; i < vertsCount; i++)
            {
                // maxYPos starts at 0, so when every y is at or below 0 it stays 0, and the curve
                // input below is 0.
                if (verts[i].y > maxYPos)
                    maxYPos = verts[i].y;
            }
        }
        else
        {
            // The buffer holds lines*rows points, one ring of lines points per row.
            verts = new Vector3[lines * rows];
            int index = 0;
            // yPos steps from 0 toward 1 over the rows. Each ring's radius follows sin(yPos*pi),
            // and its height runs from -diameter toward diameter.
            for (int row = 0; row < rows; row++)
            {
                // With rows 16, row 8 has yPos 0.5, a ring radius of diameter and a height of 0.
                // Row 0 has radius 0, so all its points sit at (0, -diameter, 0).
                float yPos = (float)row / rows;
                index = DrawCircle(verts, index,
                    diameter * Mathf.Sin(yPos * Mathf.PI), (yPos * diameter * 2) - diameter, lines, false);
            }
            maxYPos = diameter;
            vertsCount = verts.Length;
        }

        MeshGenerationData genMeshData = new MeshGenerationData();
        List<float> distances = new List<float>();
        float maxDist = 0;
        for (int i = 0; i < vertsCount; i++)
        {
            // The scale factor lies in [minDist, 1]. With minDist 0.2 and Random.value 0.5, a
            // point at distance 1 moves to 0.6. With randomDistance off, every point keeps its
            // place.
            Vector3 newVertPos = verts[i] * (minDist + (1 - minDist) * (randomDistance ? Random.value : 1));
            float tempDist = newVertPos.magnitude;
            distances.Add(tempDist);
            if (maxDist < tempDist)
            {
                maxDist = tempDist;
            }
            // The leaf faces outward along the point's horizontal direction. A point whose x and z
            // are both 0 gets a zero direction, and then the quad's side vector is zero too.
            Leaf(genMeshData, new Vector3(verts[i].x, 0, verts[i].z).normalized, newVertPos, bottomOffSetting, leafHalfSize, upDirection, leafDirectionChange.Evaluate(maxYPos > 0 ? verts[i].y / maxYPos : 0));
        }
        for (int i = 0; i < vertsCount; i++)
        {
            genMeshData.AddVertexColor(new Color(distances[i] / maxDist, 0, 0, 0));
            genMeshData.AddVertexColor(new Color(distances[i] / maxDist, 0, 0, 0));
            genMeshData.AddVertexColor(new Color(distances[i] / maxDist, 0, 0, 0));
            genMeshData.AddVertexColor(new Color(distances[i] / maxDist, 0, 0, 0));
        }

        // Only a previously generated mesh is destroyed; the source mesh held in oldMesh is kept.
        if (meshFilter.mesh != oldMesh)
            Destroy(meshFilter.mesh);
        meshFilter.mesh = genMeshData.Mesh;
    }

    /// <summary>
    /// Writes verts/2 points for each half, -z first and then +z, on a ring of radius diameter
    /// around the y axis, and returns the next free index. With verts 16, each half samples angles
    /// from 0 to 157.5 degrees in 22.5 degree steps. The added x offset cancels the -1, which
    /// leaves x equal to cos times diameter.
    /// </summary>
    static int DrawCircle(Vector3[] posArray, int index, float diameter, float yPos, int verts, bool debugMode)
    {
        for (int z = 0; z < 2; z++)
        {
            int direction = z == 0 ? -1 : 1;
            for (int i = 0; i < verts / 2; i++)
            {
                float v = (float)i / (verts / 2);
                float circlingZ = Mathf.Sin(v * Mathf.PI) * direction;
                float circlingX = Mathf.Cos(v * Mathf.PI) - 1;
                posArray[index] = new Vector3(circlingX * diameter, yPos, circlingZ * diameter) + new Vector3(diameter, 0, 0);

                if (debugMode)
                {
                    RandomUtils.DrawDebugPoint(posArray[index], Color.red);
                }
                index++;
            }
        }
        return index;
    }

    /// <summary>
    /// Builds one quad. The top pair sits at position*topMultiplier. The bottom pair sits at
    /// position, lowered along upDirection by twice halfQuadSize times topMultiplier and pushed
    /// bottomOffSetting outward. Both pairs spread halfQuadSize either way along the side vector.
    /// </summary>
    static public void Leaf(MeshGenerationData meshData, Vector3 direction, Vector3 position, float bottomOffSetting, float halfQuadSize, Vector3 upDirection, float topMultiplier)
    {
        Vector3 y = Vector3.Cross(direction, upDirection).normalized;

        int vertsIndex = meshData.verts.Count;
        meshData.verts.AddMultiple(new Vector3[]
        {
            position * topMultiplier + y * halfQuadSize,
            position * topMultiplier - y * halfQuadSize,
            position + (y * halfQuadSize) - upDirection * halfQuadSize * 2 * topMultiplier + direction * bottomOffSetting,
            position + (-y * halfQuadSize) - upDirection * halfQuadSize * 2 * topMultiplier + direction * bottomOffSetting
        });

        meshData.tris.AddMultiple(new int[] { vertsIndex + 3, vertsIndex + 1, vertsIndex + 2, vertsIndex, vertsIndex + 2, vertsIndex + 1 });

        meshData.normals.AddMultiple(new Vector3[] { direction, direction, direction, direction });

        meshData.uvs.AddMultiple(new Vector2[] {
            new Vector2(1,1),
            new Vector2(0,1),
            new Vector2(1,0),
            new Vector2(0,0),
        });
    }
}
