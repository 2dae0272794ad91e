/*
 * Builds an eight-vertex, eight-triangle prop shape with UVs from widthLength, height, smoothMul
 * and innerQuadScale, then hands it to Visualize on this transform. Vertices are laid out from a
 * corner at the origin. They are then shifted so that x is centred and the far side lands at z 0,
 * and the first four are scaled by innerQuadScale.
 */
using UnityEngine;
using ElrovikMeshGeneration;
using VelriTo;

public class PropCreator : MonoBehaviour
{
    public float widthLength = 1;
    public float height = 1;
    public float smoothMul;
    public Vector3 innerQuadScale = new Vector3(0.4f, 0.8f, 0.5f);

    void CreateMesh(MeshGenerationData meshGenData)
    {
        //top
        Vector3 topLeft = new Vector3(widthLength, 0, widthLength);
        Vector3 topRight = new Vector3(0, 0, widthLength);
        meshGenData.verts.Add(new Vector3(0, 0, 0));
        // y is the V coordinate of a and b. Height 2 with widthLength 1 gives 1 - 0.25 = 0.75,
        // height 1 with widthLength 2 gives 0.5, and equal sizes give 1.
        float y = height > widthLength ? 1 - (widthLength / height * 0.5f) : height / widthLength;
        Debug.Log(y);
        meshGenData.uvs.Add(new Vector2(0.25f, 0));
        meshGenData.verts.Add(new Vector3(widthLength, 0, 0));
        meshGenData.uvs.Add(new Vector2(0.75f, 0));
        // smoothMul slides a and b from height above the z 0 edge (at 0) down to topLeft and
        // topRight on the floor at z widthLength (at 1).
        Vector3 a = Vector3.Lerp(new Vector3(widthLength, height, 0), topLeft, smoothMul);
        meshGenData.verts.Add(a);
        meshGenData.uvs.Add(new Vector2(0.75f, y));
        Vector3 b = Vector3.Lerp(new Vector3(0, height, 0), topRight, smoothMul);
        meshGenData.verts.Add(b);
        meshGenData.uvs.Add(new Vector2(0.25f, y));

        meshGenData.tris.AddMultiple(new int[]{
            0,3,1,
            1,3,2
        });

        meshGenData.verts.Add(new Vector3(0, height, widthLength));
        meshGenData.uvs.Add(Vector2.up);
        meshGenData.verts.Add(new Vector3(widthLength, height, widthLength));
        meshGenData.uvs.Add(Vector2.right + Vector2.up);

        meshGenData.tris.AddMultiple(new int[]{
            4,5,3,
            3,5,2
        });

        //mid
        meshGenData.verts.Add(topLeft);
        meshGenData.uvs.Add(Vector2.right);

        meshGenData.tris.AddMultiple(new int[] {
            1,2,6,
            2,5,6
        });

        //bot
        meshGenData.verts.Add(topRight);
        meshGenData.uvs.Add(Vector2.zero);

        meshGenData.tris.AddMultiple(new int[]
        {
            4,3,7,
            7,3,0
        });

        // Shifting happens before scaling, so innerQuadScale scales the first four vertices about
        // the new origin. With widthLength 1, vertex 0 moves to (-0.5, 0, -1).
        for (int i = 0; i < 8; i++)
        {
            Vector3 v = meshGenData.verts[i];
            v.x -= widthLength * 0.5f;
            v.z -= widthLength;
            meshGenData.verts[i] = v;

        }
        for (int i = 0; i < 4; i++)
        {
            Vector3 v = meshGenData.verts[i];
            v = v.MultiplyAxises(innerQuadScale);
            meshGenData.verts[i] = v;
        }
        meshGenData.Visualize(transform);
    }

    [InspectorButton]
    void Create()
    {
        throw new System.NotImplementedException("5.4.2018 had bad merge conflict");
    }
}
