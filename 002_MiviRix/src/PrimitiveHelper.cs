/*
 * Creates Unity primitive GameObjects, either the built-in way with a collider or as a bare
 * MeshFilter plus MeshRenderer that share one cached mesh per type. The cache is a static
 * dictionary filled lazily: the first request for a type builds a throwaway primitive, keeps its
 * shared mesh and destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PrimitiveHelper
{
    /// <summary>
    /// Lives as long as the class, so each type's mesh is fetched once and then reused by every
    /// colliderless primitive of that type.
    /// </summary>
    private static Dictionary<PrimitiveType, Mesh> primitiveMeshes = new Dictionary<PrimitiveType, Mesh>();

    public static GameObject CreatePrimitive(PrimitiveType type, bool withCollider)
    {
        if (withCollider)
        {
            return GameObject.CreatePrimitive(type);
        }
        else
        {
            GameObject primitive = new GameObject(type.ToString());
            MeshFilter meshFilter = primitive.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = GetPrimitiveMesh(type);
            primitive.AddComponent<MeshRenderer>();
            return primitive;
        }
    }

    public static Mesh GetPrimitiveMesh(PrimitiveType type)
    {
        if(!primitiveMeshes.ContainsKey(type))
            CreatePrimitiveMesh(type);
        return primitiveMeshes[type];
    }

    static Mesh CreatePrimitiveMesh(PrimitiveType type)
    {
        GameObject gameObject = GameObject.CreatePrimitive(type);
        Mesh mesh = gameObject.GetComponent<MeshFilter>().sharedMesh;
        // DestroyImmediate removes the temporary object at once, so it does not linger in the
        // scene; only the mesh reference is kept.
        Object.DestroyImmediate(gameObject);
        primitiveMeshes[type] = mesh;
        return mesh;
    }
}
