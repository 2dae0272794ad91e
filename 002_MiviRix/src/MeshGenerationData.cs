using System.Collections.Generic;
using UnityEngine;
using VelriTo;

namespace ElrovikMeshGeneration
{
    /// <summary>
    /// Mesh data in lists, so generators can append to it before it becomes a Mesh.
    /// </summary>
    public class MeshGenerationData
    {
        public List<Vector3> verts = new List<Vector3>();
        public List<int> tris = new List<int>();
        public List<Vector3> normals = new List<Vector3>();
        public List<Vector2> uvs = new List<Vector2>();
        public List<Color> colors = new List<Color>();

        /// <summary>
        /// A new Mesh from the lists; normals, uvs and colors are used when there is one per vertex.
        /// </summary>
        public Mesh Mesh
        {
            get
            {
                Mesh mesh = new Mesh();
                mesh.vertices = verts.ToArray();
                mesh.triangles = tris.ToArray();
                if (normals.Count == verts.Count)
                    mesh.normals = normals.ToArray();
                if (uvs.Count == verts.Count)
                    mesh.uv = uvs.ToArray();
                if (colors.Count == verts.Count)
                    mesh.colors = colors.ToArray();
                return mesh;
            }
        }

        /// <summary>
        /// Adds other's data after this; its triangles are offset by this vertex count.
        /// </summary>
        public void AppendData(MeshGenerationData other)
        {
            int offset = verts.Count;
            verts.AddRange(other.verts);
            foreach (int tri in other.tris)
            {
                tris.Add(tri + offset);
            }
            normals.AddRange(other.normals);
            uvs.AddRange(other.uvs);
            colors.AddRange(other.colors);
        }

        public void AddVertexColor(Color color)
        {
            colors.Add(color);
        }

        /// <summary>
        /// Shows the mesh on the object, adding a MeshFilter and MeshRenderer when it has none.
        /// </summary>
        public void Visualize(Transform transform)
        {
            transform.gameObject.GetOrAddComponent<MeshFilter>().mesh = Mesh;
            transform.gameObject.GetOrAddComponent<MeshRenderer>();
        }
    }

    public static class MeshGenerationUtils
    {
        public static MeshFilter MakeGameObjectWithReadyMeshFilter()
        {
            GameObject gameObject = new GameObject("generated mesh");
            gameObject.AddComponent<MeshRenderer>();
            return gameObject.AddComponent<MeshFilter>();
        }
    }
}
