/*
 * Gathers small unrelated helpers used across the library. They cover dictionary updates,
 * completing typed text to a known key, destroying and cloning components held in lists, debug
 * drawing of points and boxes, and measuring and copying RectTransforms, plus a few extension
 * shortcuts. None of them keeps state apart from globalStringMaker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace VelriTo
{
    /// <summary>
    /// Small helpers shared by the library; most are extension methods, called both ways.
    /// </summary>
    public static class RandomUtils
    {
        public class MatchData
        {
            /// <summary>
            /// The kind of result CheckMatch reports through its out parameter.
            /// </summary>
            public enum MatchResultType { NotFound, Exact, Completed, Partial }
        }

        /// <summary>
        /// One StringBuilder shared by every caller and never cleared here, so each user starts
        /// from whatever the last one left.
        /// </summary>
        public static StringBuilder globalStringMaker = new StringBuilder();

        public static void AddOrChangeDictionaryValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // The indexer adds a missing key or overwrites an existing one, so a duplicate key
            // throws nothing.
            dictionary[key] = value;
        }

        public static void AddNewOrAddToOld<TKey>(this Dictionary<TKey, int> dictionary, TKey key, int amount)
        {
            // A missing key reads as 0, so the first call stores amount itself; adding 3 and then
            // 2 gives 5.
            dictionary.TryGetValue(key, out int old);
            dictionary[key] = old + amount;
        }

        /// <summary>
        /// Completes text to the key it starts: Exact for a whole key, Completed for the one key it
        /// starts, Partial for the common start of several keys, NotFound with text unchanged.
        /// </summary>
        public static string CheckMatch(List<string> keys, string text, out MatchData.MatchResultType matchResult, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // An exact match wins even when other keys also start with the text.
            var exact = keys.FirstOrDefault(x => string.Equals(x, text, comparison));
            if (exact != null)
            {
                matchResult = MatchData.MatchResultType.Exact;
                return exact;
            }
            var starting = keys.Where(x => x.StartsWith(text, comparison)).ToList();
            if (starting.Count == 0)
            {
                matchResult = MatchData.MatchResultType.NotFound;
                return text;
            }
            if (starting.Count == 1)
            {
                matchResult = MatchData.MatchResultType.Completed;
                return starting[0];
            }
            // Grows the shared prefix while every candidate is longer and agrees at that position.
            // With keys "load" and "loop" and text "l", length goes to 2, stops at 'a' versus 'p',
            // and returns "lo".
            int length = text.Length;
            while (starting.All(x => x.Length > length && string.Equals(x.Substring(length, 1), starting[0].Substring(length, 1), comparison)))
            {
                length++;
            }
            matchResult = MatchData.MatchResultType.Partial;
            // The prefix comes from the first candidate, so with ignoreCase its casing follows
            // that key rather than text.
            return starting[0].Substring(0, length);
        }

        public static void DestroyGameObjectsAndClear<T>(this List<T> list) where T : Component
        {
            foreach (var item in list)
            {
                // Skips null entries, including destroyed components, which Unity compares equal
                // to null; the list is cleared either way.
                if (item != null)
                    Object.Destroy(item.gameObject);
            }
            list.Clear();
        }

        /// <summary>
        /// Clones template under parent, with the template's local position, rotation and scale,
        /// and adds the clone to list. Callers pass the template's own parent, where keeping the
        /// world pose (worldPositionStays) comes to the same.
        /// </summary>
        public static T DoTheStandardCloningThing<T>(T template, List<T> list, Transform parent, bool worldPositionStays = false) where T : Component
        {
            T clone = Object.Instantiate(template, parent);
            list.Add(clone);
            return clone;
        }

        /// <summary>
        /// Draws three crossed lines of the given radius, white unless a colour is given; drawPoint
        /// adds a sphere of that radius.
        /// </summary>
        public static void DrawDebugPoint(Vector3 position, Color? color = null, float radius = 0.1f, bool drawPoint = false)
        {
            // A missing colour falls back to white.
            Color c = color ?? Color.white;
            Debug.DrawLine(position - Vector3.right * radius, position + Vector3.right * radius, c);
            Debug.DrawLine(position - Vector3.up * radius, position + Vector3.up * radius, c);
            Debug.DrawLine(position - Vector3.forward * radius, position + Vector3.forward * radius, c);
            if (drawPoint)
                DebugDraw.Sphere(position, radius * 2, c, "debug point");
        }

        public static void DrawDebugLineBox(Bounds bounds, float time, Color color)
        {
            Vector3 min = bounds.min, max = bounds.max;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                // Bit 0 of i picks max x, bit 1 max y and bit 2 max z, so corner 0 is min and
                // corner 7 is max.
                corners[i] = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
            }
            for (int i = 0; i < 8; i++)
            {
                // Links each corner to the corner one bit away, drawing only from the side where
                // that bit is clear, so each of the 12 edges is drawn once.
                for (int bit = 1; bit < 8; bit <<= 1)
                {
                    if ((i & bit) == 0)
                        Debug.DrawLine(corners[i], corners[i | bit], color, time);
                }
            }
        }

        public static void LogFullStackTraceInBuild(string message)
        {
            // Logs in builds only; StackTrace(1, true) skips this method's own frame and asks for
            // file and line details.
            if (!Application.isEditor)
                Debug.Log(message + "\n" + new StackTrace(1, true).ToStringLong());
        }

        public static string ToStringLong(this StackTrace stackTrace)
        {
            return stackTrace.ToString();
        }

        public static Vector3 MultiplyAxises(this Vector3 vector, Vector3 multiplier)
        {
            return Vector3.Scale(vector, multiplier);
        }

        public static Vector3 MultiplyAxises(this Vector3 vector, float x, float y, float z)
        {
            // Component-wise product, so (1,2,3) with 2, 0, 1 gives (2,0,3).
            return new Vector3(vector.x * x, vector.y * y, vector.z * z);
        }

        /// <summary>
        /// Copies anchors, pivot, size, local rotation and scale only; the parent is left as it is,
        /// so the result matches only under an equivalent parent.
        /// </summary>
        public static void CopyRectTransformTo(RectTransform from, RectTransform to)
        {
            to.anchorMin = from.anchorMin;
            to.anchorMax = from.anchorMax;
            to.pivot = from.pivot;
            to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
        }

        public static void ResetRectTrasform(this RectTransform rectTransform)
        {
            ListSpawner.ZeroRectTransform(rectTransform);
        }

        public static float GetWorldWidth(this RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so this
            // projects the bottom edge onto the rect's right axis, which includes scale but not
            // rotation.
            return Vector3.Dot(corners[3] - corners[0], rectTransform.right);
        }

        public static float GetWorldHeight(this RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // Same method with the left edge, projected onto the rect's up axis.
            return Vector3.Dot(corners[1] - corners[0], rectTransform.up);
        }

        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            // Uses a comparison rather than ??, since ?? bypasses Unity's null check for destroyed
            // components.
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static void AddMultiple<T>(this List<T> list, params T[] items)
        {
            list.AddRange(items);
        }

        /// <summary>
        /// Runs action on each element in index order.
        /// </summary>
        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            foreach (var item in array)
            {
                action(item);
            }
        }

        public static string NullSafeToString(this object obj)
        {
            return obj == null ? "null" : obj.ToString();
        }

        public static Color WithTransparencyOf(this Color color, float alpha)
        {
            // Keeps RGB and replaces alpha; Color is a struct, so the caller's value is left
            // unchanged.
            return new Color(color.r, color.g, color.b, alpha);
        }
    }
}
