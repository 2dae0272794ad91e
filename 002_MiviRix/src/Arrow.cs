/*
 * Builds a flat triangular arrow mesh from a start point, an end point, a half-width and a normal,
 * and shows it on this object's MeshFilter. Each frame, Update copies endPoint's local position
 * into the data when endPoint is set, then rebuilds the mesh through the static DrawArrowBase.
 */
using UnityEngine;
using VelriTo;
using ElrovikMeshGeneration;

[System.Serializable]
public class ArrowData
{
    public Vector3 startingPoint, endingPoint;
    public float arrowWidth = 5;
    public Vector3 normalDirection = Vector3.up;
}
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Arrow : MonoBehaviour
{
    public MeshFilter meshFilter;
    public ArrowData arrowData;
    public Transform endPoint;
    void Reset()
    {
        meshFilter = GetComponent<MeshFilter>();
    }
	void Update ()
    {
        if (endPoint != null)
            arrowData.endingPoint = endPoint.localPosition;

        // A new mesh is assigned every frame, so endPoint movement shows right away; the previous
        // one is destroyed.
        Destroy(meshFilter.mesh);
        meshFilter.mesh = DrawArrowBase(arrowData).Mesh;
	}

    /// <summary>
    /// Example: start (0,0,0), end (0,0,10) and normal up give sideDir (-1,0,0), so with arrowWidth
    /// 5 the base corners are (-5,0,0) and (5,0,0). If end equals start, or the shaft is parallel
    /// to the normal, the cross product is zero and Normalize returns zero, so both base corners
    /// sit on start.
    /// </summary>
    public static MeshGenerationData DrawArrowBase(ArrowData data)
    {
        Vector3
            sideDir = Vector3.Normalize(Vector3.Cross(data.endingPoint - data.startingPoint, data.normalDirection)),
                    baseCornerA = data.startingPoint + sideDir * data.arrowWidth,
                    tip = data.endingPoint,
                    start = data.startingPoint,
                    baseCornerB = data.startingPoint - sideDir * data.arrowWidth
         ;
        MeshGenerationData mesh = new MeshGenerationData();

        mesh.verts.AddMultiple(new Vector3[]
        {
            baseCornerA,
            tip,
            start,
            baseCornerB
        });

        mesh.tris.AddMultiple(new int[]
        {
            0,1,2,
            1,3,2
        });

        for (int i = 0; i < mesh.verts.Count; i++)
        {
            mesh.normals.Add(data.normalDirection);
        }

        return mesh;

    }
}
