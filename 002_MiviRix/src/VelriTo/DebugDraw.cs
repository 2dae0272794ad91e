/*
 * Creates short-lived primitive GameObjects to show positions and segments in a scene. Cube and
 * Sphere place a scaled primitive at a point, and Cylinder stretches one between two points. All
 * of them pass through AddShitToPrimitive, which can remove the collider, names and colours the
 * object, can randomise its colour or rotation, arranges its lifetime from time and registers it
 * with DebugVisualisationRecorder. Passing moveOld reuses an existing object instead of creating a
 * new one. Cube and Sphere objects are parented under a shared TrashParent that is created on
 * first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VelriTo;

namespace VelriTo
{
    public static class DebugDraw
    {
        /// <summary>
        /// None is bit 0 rather than zero, so passing it matches neither flag test. Flags can be
        /// combined, for example RandomColor | RandomRotation.
        /// </summary>
        [Flags]
        public enum SillinessMode 
        {
            None = 1 << 0,
            RandomRotation = 1 << 1,
            RandomColor = 1 << 2,
        }

        public static GameObject Cylinder(Vector3 startPosition, Vector3 endPosition, Color color, string name, float time = 0.1f, float width = 0.1f,
            GameObject moveOld = null, bool removeCollider = true, bool debugLog = false)
        {
            GameObject cylinder;
            if (moveOld == null)
            {
                cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            }
            else
            {
                cylinder = moveOld;
            }
            cylinder.name = "cylinder";
            // Resetting to one first keeps a reused moveOld from compounding its earlier scale.
            cylinder.transform.localScale = Vector3.one;
            Vector3 newScale = cylinder.transform.localScale * width;
            // Unity's cylinder primitive is two units tall, so half the distance makes it span the
            // two points. For example, (0,0,0) to (0,0,4) with width 0.1 gives scale (0.1, 2, 0.1)
            // at position (0,0,2).
            newScale.y = (Vector3.Distance(startPosition, endPosition) / 2f);
            cylinder.transform.localScale = newScale;
            cylinder.transform.position = Vector3.Lerp(startPosition, endPosition, 0.5f);
            // LookAt points the local z axis at the end point, and the 90-degree turn about x lays
            // the cylinder's long y axis along that line.
            cylinder.transform.LookAt(endPosition);
            cylinder.transform.Rotate(90f, 0f, 0f, Space.Self);
            // AddShitToPrimitive overwrites the name set above with the name and both points.
            // Unlike Cube and Sphere, the cylinder is not parented to TrashParent.
            AddShitToPrimitive(startPosition, color, name, time, removeCollider, cylinder, endPosition, debugLog: debugLog);

            return cylinder;
        }

        public static GameObject Cube(Vector3 position, float size, Color color,
                string name, float time = 0f, GameObject moveOld = null,
                bool removeCollider = true, SillinessMode sillinessMode = SillinessMode.None)
        {
            return CreatePrimitive(position, size, color, name, time, moveOld, removeCollider, PrimitiveType.Cube, sillinessMode);
        }

        public static GameObject Sphere(Vector3 position, float size, Color color,
            string name, float time = 0f, GameObject moveOld = null,
            bool removeCollider = true, SillinessMode sillinessMode = SillinessMode.None)
        {
            return CreatePrimitive(position, size, color, name, time, moveOld, removeCollider, PrimitiveType.Sphere, sillinessMode);
        }

        static GameObject CreatePrimitive(Vector3 position, float size, Color color,
            string name, float time, GameObject moveOld, bool removeCollider,
            PrimitiveType primitiveType, SillinessMode sillinessMode = SillinessMode.None)
        {
            GameObject primitive;
            if (moveOld != null)
            {
                primitive = moveOld;
            }
            else
            {
                primitive = GameObject.CreatePrimitive(primitiveType);
            }
            primitive.transform.position = position;
            // size is the full edge length or diameter, because both primitives are one unit
            // across at scale one.
            primitive.transform.localScale = Vector3.one * size;
            AddShitToPrimitive(position, color, name, time, removeCollider, primitive, null, sillinessMode);
            primitive.transform.SetParent(TrashParent);
            return primitive;
        }

        static Transform m_trashParent;

        public static Transform TrashParent
        {
            get
            {
                // Unity's null check also catches a destroyed object, so a new parent is made
                // after the old one is destroyed.
                if (m_trashParent == null)
                {
                    m_trashParent = new GameObject("TrashParent_toivorandom").transform;
                    m_trashParent.gameObject.AddComponent<DestroyerOfTheImmortals>();
                }
                return m_trashParent;
            }
        }

        /// <summary>
        /// GetComponentsInChildren includes the object itself, so its own components are removed.
        /// Components on grandchildren and deeper descendants stay.
        /// </summary>
        public static List<T> GetComponentsOnlyFromChildren<T>(this GameObject go, bool includeInactive)
        {
            List<T> childComponents = new List<T>();
            go.GetComponentsInChildren<T>(includeInactive, childComponents);
            var comps = go.GetComponents<T>();
            childComponents.RemoveAll(x => comps.Contains(x));
            return childComponents;
        }

        static void AddShitToPrimitive(Vector3 startPosition, Color color, string name, float time, bool removeCollider, GameObject go,
                Vector3? endPosition = null, SillinessMode sillinessMode = SillinessMode.None, bool debugLog = false)
        {
            RandomUtils.LogFullStackTraceInBuild($"debugdraw in build");
            var collider = go.GetComponent<Collider>();
            // The collider is disabled first because Destroy is deferred until the end of the
            // frame. DestroyImmediate is used outside play mode, where Destroy is not allowed.
            if (collider != null && removeCollider)
            {
                collider.enabled = false;
                if (!Application.isPlaying)
                    GameObject.DestroyImmediate(collider);
                else
                    GameObject.Destroy(collider);
            }
            go.name = $"{name} start:{startPosition} end:{endPosition}";
            if (debugLog)
                Debug.Log(go.name, go);
            // Reading material gives this renderer its own material instance, so other objects
            // keep their colour. RandomColor then overrides the given colour.
            go.GetComponent<MeshRenderer>().material.color = color;
            if ((sillinessMode & SillinessMode.RandomColor) != 0)
            {
                go.GetComponent<MeshRenderer>().material.color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
            }
            if ((sillinessMode & SillinessMode.RandomRotation) != 0)
            {
                go.transform.localRotation = Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere);
            }
            // A positive time hands an empty action with that duration to ActionTaskHandler. A
            // time of zero destroys the object after two fixed updates, and a negative time
            // arranges neither here.
            if (time > 0f)
            {
                InvokeData invokeData = new InvokeData();
                invokeData.action = () => { };
                invokeData.duration = time;
                go.GetOrAddComponent<ActionTaskHandler>().Invoke(invokeData);
            }
            else if (time == 0f)
            {
                go.GetOrAddComponent<ActionTaskHandler>().StartSomeCoroutine(DestroyAfterTwoFrames(go));
            }
            DebugVisualisationRecorder.TryRegisterVisualisation(go);
        }

        /// <summary>
        /// Waits two physics steps, not two rendered frames.
        /// </summary>
        static IEnumerator DestroyAfterTwoFrames(GameObject go)
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            GameObject.Destroy(go);
        }
    }
}
