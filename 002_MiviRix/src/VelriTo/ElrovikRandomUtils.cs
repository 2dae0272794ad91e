/*
 * Records world-space debug text labels so they can be scrubbed tick by tick, and adds a few small
 * helpers. SceneNotification builds each label: a canvas with text, a rising tween and timed
 * destruction, all driven by coroutines on an ActionTaskHandler. When a label's Notification
 * component is enabled, it hands the object to the recorder's static instance. The recorder copies
 * the label under a hidden child keyed by the current Update count. Its inspector slider and step
 * buttons then choose which tick's copies are visible. The remaining types build comparers from
 * delegates and hold a list of callbacks that run once and are then cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ElrovikSyntaticSugars;
using UnityEngine;
using UnityEngine.UI;

namespace VelriTo
{
    public class DebugVisualisationRecorder : MonoBehaviour, IOnInspectorGUI
    {
        /// <summary>
        /// Set in OnEnable, so registrations go to the most recently enabled recorder; while it is
        /// null, TryRegisterVisualisation does nothing.
        /// </summary>
        public static DebugVisualisationRecorder instance;
        /// <summary>
        /// Key is the updateTicks value at recording time; value is an inactive holder under
        /// allFrames that keeps every copy made in that tick.
        /// </summary>
        public Dictionary<int, Transform> recordedVisualisations = new Dictionary<int, Transform>();
        /// <summary>
        /// These stay at the sentinels until the first AddViz, and ClearAndReset puts them back.
        /// </summary>
        int minFrame = int.MaxValue;
        int maxFrame = int.MinValue;
        /// <summary>
        /// Not reset by ClearAndReset, so tick keys keep growing across clears.
        /// </summary>
        int updateTicks;
        /// <summary>
        /// Tick currently shown; a negative value hides allFrames entirely, and a tick with no
        /// recording shows nothing.
        /// </summary>
        public int scrollPos;
        [Range(0, 1)]
        public float slider;
        public Transform allFrames;
        private void OnEnable()
        {
            instance = this;
            ClearAndReset();
        }
        [InspectorButton]
        void ClearAndReset()
        {
            if(allFrames != null)
            {
                Destroy(allFrames.gameObject);
            }
            recordedVisualisations.Clear();
            // The new root sits under the recorder, so every copy has the recorder as an ancestor;
            // AddViz and Notification.OnDisable both rely on this.
            allFrames = new GameObject("all frames").FApply(x => x.transform.SetParent(transform)).transform;
            minFrame = int.MaxValue;
            maxFrame = int.MinValue;
        }

        public static void TryRegisterVisualisation(GameObject gameObject)
        {
            if(instance == null)
            {
                return;
            }
            instance.AddViz(gameObject);
        }
        public void AddViz(GameObject go)
        {
            // Copies under the recorder fire OnEnable when their tick is shown; this check stops
            // them from being recorded again.
            if (go.GetComponentInParent<DebugVisualisationRecorder>())
            {
                return;
            }
            if (!recordedVisualisations.ContainsKey(updateTicks))
            {
                // The holder starts inactive, so new copies neither render nor run OnEnable until
                // their tick is selected.
                recordedVisualisations.Add(updateTicks, new GameObject("frame " + updateTicks).transform.FApply(x => x.SetParent(allFrames)).FApply(x => x.gameObject.SetActive(false)));
            }
            if(updateTicks < minFrame)
            {
                minFrame = updateTicks;
            }
            if (updateTicks > maxFrame)
            {
                maxFrame = updateTicks;
            }
            // The ActionTaskHandler components are removed from the copy, so it keeps no handler
            // of its own for tweens or timed destruction.
            Instantiate(go, recordedVisualisations[updateTicks]).FApply(x => x.GetComponentsInChildren<ActionTaskHandler>(true).ForEach(y => Destroy(y)));
        }
        public void Update()
        {
            updateTicks++;
        }
        /// <summary>
        /// Lets the inspector tell a moved slider apart from one changed by NextStep or
        /// PreviousStep, which set both values.
        /// </summary>
        float lastSlider;
        public void OnInspectorGUI()
        {
            if (!Application.isPlaying)
            {
                return;
            }
            if (slider != lastSlider)
            {
                var lerped = Mathf.Lerp(minFrame, maxFrame, slider);
                // Picks the recorded tick nearest the slider position. Example: minFrame 10,
                // maxFrame 30, slider 0.25 gives 15; with keys 12 and 19, the distances are 3 and
                // 4, so scrollPos becomes 12.
                scrollPos = recordedVisualisations.OrderBy(x => Mathf.Abs(x.Key - lerped)).First().Key;
                lastSlider = slider;
            }
            allFrames.gameObject.SetActive(scrollPos >= 0);
            foreach(var frame in recordedVisualisations){
                frame.Value.gameObject.SetActive(frame.Key == scrollPos);
            }
        }
        [InspectorButton]
        public void NextStep()
        {
            // Steps one tick even if that tick has no recording. The slider is re-synced, for
            // example scrollPos 20 in 10..30 gives 0.5, and InverseLerp clamps outside the range.
            scrollPos++;
            lastSlider = slider = Mathf.InverseLerp(minFrame, maxFrame, scrollPos);
        }
        [InspectorButton]
        public void PreviousStep()
        {
            scrollPos--;
            lastSlider = slider = Mathf.InverseLerp(minFrame, maxFrame, scrollPos);
        }
    }

    /// <summary>
    /// Billboard behaviour for one label. It loads the shared font, registers with the recorder
    /// when enabled and destroys its object when disabled.
    /// </summary>
    public class Notification : MonoBehaviour
    {
        /// <summary>
        /// Loaded once from Resources and shared by every label.
        /// </summary>
        static Font font;
        void Update()
        {
            if (Camera.main != null)
            {
                transform.rotation = Camera.main.transform.rotation;
                // Overrides the text's initial local rotation set in CreateNotification.
                GetComponentInChildren<Text>(true).transform.rotation = Camera.main.transform.rotation;
            }
        }
        void Start()
        {
            if (font == null)
            {
                font = Resources.Load<Font>("Asap-Medium");
            }
            GetComponentInChildren<Text>().font = font;
        }
        private void OnEnable()
        {
            // Adding this component to an active label fires OnEnable, which is how live labels
            // reach the recorder.
            DebugVisualisationRecorder.TryRegisterVisualisation(gameObject);
        }
        private void OnDisable()
        {
            // A notification never survives being disabled, except a recorded copy hidden with its
            // frame.
            if (!GetComponentInParent<DebugVisualisationRecorder>())
                Destroy(gameObject);
        }
    }

    public static class SceneNotification
    {
        /// <summary>
        /// Places the label at a world position; moveold reuses an existing label instead of
        /// building a new one.
        /// </summary>
        public static GameObject ShowNotification(this Vector3 position, string text, float time, Color color, float scale = 0.002f, GameObject moveold = null)
        {
            return CreateNotification(null, position, text, time, color, scale, moveold);
        }
        /// <summary>
        /// Parents the label under the given transform at a local position.
        /// </summary>
        public static GameObject ShowNotification(this Transform parent, Vector3 localPosition, string text, float time, Color color, float scale = 0.002f, GameObject moveold = null)
        {
            return CreateNotification(parent, localPosition, text, time, color, scale, moveold);
        }
        /// <summary>
        /// Coroutine that labels each vertex with its index, then each triangle's three corners
        /// with their positions in the triangles array, one step per frame. It passes vertex
        /// positions as world positions without transforming them.
        /// </summary>
        public static IEnumerator VisualiseFuckOutOfMesh(this Mesh mesh, float time)
        {
            Debug.Log("showing vertices");
            yield return null;
            for (int i = 0; i < mesh.vertices.Length; i++)
            {
                ShowNotification(mesh.vertices[i], i + "", time, Color.yellow, moveold: null);
                yield return null;
            }
            Debug.Log("showing triangles");
            yield return null;
            for (int i = 2; i < mesh.triangles.Length; i += 3)
            {
                ShowNotification(mesh.vertices[mesh.triangles[i]], (i) + "", time, Color.yellow, moveold: null);
                ShowNotification(mesh.vertices[mesh.triangles[i - 1]], (i - 1) + "", time, Color.yellow, moveold: null);
                ShowNotification(mesh.vertices[mesh.triangles[i - 2]], (i - 2) + "", time, Color.yellow, moveold: null);
                yield return null;
            }
        }

        /// <summary>
        /// Created lazily as the root for labels; labels given a parent are moved off it
        /// afterwards.
        /// </summary>
        static GameObject notificationParent;
        static GameObject CreateNotification(Transform parent, Vector3 position, string text, float time, Color color, float scale, GameObject moveold = null)
        {
            // While the switch is off, callers get null back.
            if (!devtoolshudon)
            {
                Debug.Log("Not showing scene notification, hud is off" + text);
                return null;
            }
            if (notificationParent == null)
            {
                notificationParent = new GameObject("Notification parent");
            }
            GameObject go = moveold != null ? moveold : new GameObject();
            var handler = go.GetOrAddComponent<ActionTaskHandler>();
            // On a reused label this cancels the old tween and pending destruction, so its
            // lifetime starts again.
            handler.StopAllCoroutines();
            go.transform.SetParent(notificationParent.transform);
            go.name = "note: " + text;
            var rect = go.GetOrAddComponent<RectTransform>();

            //pos
            if (parent == null)
            {
                rect.position = position;
            }
            else
            {
                // worldPositionStays is false, so the local position set next is relative to the
                // parent.
                rect.transform.SetParent(parent, false);
                rect.localPosition = position;
            }
            // short notifications need no moving
            if (time >= 2)
            {
                // Lifts the label by one world unit over its lifetime.
                handler.StartSomeCoroutine(TweenValue.TweenVector3(go.transform.position, go.transform.position + Vector3.up, time, x => go.transform.position = x));
            }
            //scale and rotation
            if (moveold == null)
            {
                go.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
                go.transform.localScale = Vector3.one * scale;
                // At the default scale of 0.002, 800 by 600 gives a label of 1.6 by 1.2 world
                // units.
                rect.sizeDelta = new Vector2(800, 600);
                GameObject textObject = new GameObject() { name = "text" };
                Text textComponent = textObject.AddComponent<Text>();
                textComponent.text = text;
                textComponent.color = color;
                textComponent.resizeTextMaxSize = 300;
                textComponent.resizeTextForBestFit = true;
                RectTransform textRectTransform = textObject.GetOrAddComponent<RectTransform>();
                textRectTransform.SetParent(rect);
                textRectTransform.ResetRectTrasform();
                textRectTransform.localScale = Vector3.one;
                if (Camera.main != null)
                {
                    textRectTransform.localRotation = Quaternion.LookRotation((position - Camera.main.transform.position).MultiplyAxises(-1, 0, -1), Vector3.up);
                }
                // Added last, so a recorder enabled now copies the finished notification.
                go.AddComponent<Notification>();
            }
            else
            {
                go.GetComponentInChildren<Text>().text = text;
            }

           
            // Without a main camera the label is returned but never scheduled for destruction.
            if (Camera.main == null)
            {
                Debug.LogError("Tried to show notifications but no Main Camera", parent);
                return go;
            }
            // Runs on the label's own handler, so StopAllCoroutines on reuse cancels it.
            handler.StartSomeCoroutine(DestroyAfterTime(time, go));
            return go;
        }


        /// <summary>
        /// Global switch checked on every CreateNotification call.
        /// </summary>
        public static bool devtoolshudon = true;

        static IEnumerator DestroyAfterTime(float time, UnityEngine.Object obj)
        {
            yield return new WaitForSeconds(time);
            GameObject.Destroy(obj);
        }
    }


    /// <summary>
    /// Hashed collections call the delegate only for objects whose own GetHashCode values match;
    /// the delegate cannot merge objects whose hashes differ.
    /// </summary>
    public class DelegateEqualityComparer<T> : IEqualityComparer<T>
    {
        private Func<T, T, bool> comparisonDelegate;
        public DelegateEqualityComparer(Func<T, T, bool> comparisonDelegate)
        {
            this.comparisonDelegate = comparisonDelegate;
        }
        public bool Equals(T x, T y)
        {
            return comparisonDelegate.Invoke(x, y);
        }
        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }
    }

    /// <summary>
    /// Orders by a key pulled from each element; the key delegate runs twice per comparison.
    /// </summary>
    public class DelegateComparer<T> : IComparer<T>
    {
        public int Compare(T x, T y)
        {
            return comparisonDelegate(x).CompareTo(comparisonDelegate(y));
        }
        private Func<T, IComparable> comparisonDelegate;

        public DelegateComparer(Func<T, IComparable> comparisonDelegate)
        {
            this.comparisonDelegate = comparisonDelegate;
        }
    }
    public static class QuickSortUtility
    {
        /// <summary>
        /// Sorts in place with List.Sort, ordering by the key delegate's result.
        /// </summary>
        public static void Quicksort<T>(this List<T> elements, Func<T, IComparable> getComparable)
        {
            DelegateComparer<T> comparer = new DelegateComparer<T>(getComparable);
            elements.Sort(comparer);
        }
    }
    /// <summary>
    /// Collects callbacks, runs each at most once through InvokeAllAndClear, then forgets them.
    /// </summary>
    public class SingleUseAction
    {
        List<Action> actions = new List<Action>();
        /// <summary>
        /// The context is checked with Unity's null test, so a callback whose context object was
        /// destroyed is skipped.
        /// </summary>
        List<KeyValuePair<Action, UnityEngine.Object>> actionsWithContext = new List<KeyValuePair<Action, UnityEngine.Object>>();
        public int RegisteredCount
        {
            get
            {
                return actions.Count + actionsWithContext.Count;
            }
        }
        /// <summary>
        /// Logging the exception lets the remaining callbacks still run.
        /// </summary>
        void TryInvokeAction(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {

                Debug.LogError(ex);
            }
        }
        public void InvokeAllAndClear()
        {
            // Plain callbacks run and are cleared before any context-bound ones.
            actions.ForEach(TryInvokeAction);
            actions.Clear();
            actionsWithContext.ForEach(x =>
            {
                if (x.Value != null)
                    TryInvokeAction(x.Key);
            });
            actionsWithContext.Clear();
        }
        public void Register(Action action)
        {
            actions.Add(action);
        }
        /// <summary>
        /// Adds to the plain list and returns the same instance, so += changes the original.
        /// </summary>
        public static SingleUseAction operator +(SingleUseAction target, Action action)
        {
            target.actions.Add(action);
            return target;
        }

        public void Register(Action action, UnityEngine.Object context)
        {
            actionsWithContext.Add(new KeyValuePair<Action, UnityEngine.Object>(action, context));
        }
        public void Remove(Action action)
        {
            // Searches only the plain list; Single throws if the delegate is missing or registered
            // more than once.
            actions.Remove(actions.Single(x => x == action));
        }

    }
}
