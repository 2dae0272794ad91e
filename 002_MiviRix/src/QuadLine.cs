/*
 * Builds flat strip segments as four-vertex quads between two points, and chains them by reusing
 * the previous segment's end vertices. Start builds one demo segment and puts it on a new
 * GameObject.
 */
using ElrovikMeshGeneration;
using VelriTo;
using UnityEngine;


public class QuadLine : MonoBehaviour
{

    void Start()
    {
        Vector3 pointA = Vector3.zero, pointB = Vector3.forward * 3 + Vector3.up + Vector3.left;
        MeshGenerationData meshData = GetQuadLine(pointA, pointB, .3f, Vector3.up);

        MeshGenerationUtils.MakeGameObjectWithReadyMeshFilter().mesh = meshData.Mesh;
    }

    public static MeshGenerationData GetQuadLine(Vector3 pointA, Vector3 pointB, float width, Vector3 normalDirection)
    {
        // The side vector is perpendicular to both the segment and the normal, so each end's two
        // vertices lie width either side of its point and the strip is 2*width wide. A segment
        // parallel to normalDirection gives a zero side vector.
        Vector3 y = Vector3.Normalize(Vector3.Cross(pointA - pointB, normalDirection));
        MeshGenerationData meshData = new MeshGenerationData();
        meshData.verts.AddMultiple(new Vector3[] {
            pointA + y * width, pointA + (-y * width)
            });
        meshData.verts.AddMultiple(new Vector3[]{
            pointB + y * width, pointB + (-y * width)
        });
        meshData.tris.AddMultiple(new int[] { 0, 1, 3 });
        meshData.tris.AddMultiple(new int[] { 2, 0, 3 });

        for (int i = 0; i < meshData.verts.Count; i++)
        {
            meshData.normals.Add(normalDirection);
        }

        meshData.uvs.AddMultiple(new Vector2[] { new Vector2(1, 1), new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, 0) });

        return meshData;
    }
    public static MeshGenerationData ContinueQuadLine(MeshGenerationData meshData, Vector3 pointA, Vector3 pointB, float width, Vector3 normalDirection, bool getWeird = false)
    {
        MeshGenerationData newMeshData = GetQuadLine(pointA, pointB, width, normalDirection);

        if (getWeird)
        {
            // For a segment from GetQuadLine, the last two vertices are its B pair: B plus side,
            // then B minus side. The default branch copies them onto matching sides, and getWeird
            // swaps them. meshData must hold at least two vertices, and it is changed in place and
            // returned.
            newMeshData.verts[0] = meshData.verts[meshData.verts.Count - 1];
            newMeshData.verts[1] = meshData.verts[meshData.verts.Count - 2];
        }
        else
        {
            newMeshData.verts[1] = meshData.verts[meshData.verts.Count - 1];
            newMeshData.verts[0] = meshData.verts[meshData.verts.Count - 2];
        }

        meshData.AppendData(newMeshData);

        return meshData;

    }
}
