// Stand-in for the Unity engine (not Unity's code): RectTransform, canvases, the UI widgets,
// the event system, UnityEvent and TextMeshPro, as plain holders of the values the scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition, sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);

        /// <summary>The size from the parent rect and the anchors, as the layout gives it.</summary>
        public Rect rect
        {
            get
            {
                var parentSize = parent is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : Vector2.zero;
                float w = parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.x, r.y);
            corners[1] = new Vector3(r.x, r.y + r.height);
            corners[2] = new Vector3(r.x + r.width, r.y + r.height);
            corners[3] = new Vector3(r.x + r.width, r.y);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class CanvasRenderer : Component
    {
        public Mesh mesh;
        public Material material;
        public int materialCount;
        public void Clear() { mesh = null; material = null; }
        public void SetMesh(Mesh mesh) => this.mesh = mesh;
        /// <summary>
        /// Both overloads keep a single material and ignore the index or texture, unlike Unity,
        /// which stores materials by index and applies the given texture.
        /// </summary>
        public void SetMaterial(Material material, int index) => this.material = material;
        public void SetMaterial(Material material, Texture texture) => this.material = material;
    }
}

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        void OnEnable() => current = this;
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public int resizeTextMaxSize = 40;
        public bool resizeTextForBestFit;
    }

    public class Image : Graphic { }

    public class Selectable : Behaviour { }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        /// <summary>
        /// This is a plain field, so setting it neither clamps to a range nor raises an event,
        /// unlike Unity's Slider, which clamps to minValue and maxValue and fires onValueChanged.
        /// </summary>
        public float value;
    }

    public class InputField : Selectable
    {
        public string text = "";
        public bool isFocused { get; private set; }
        public void OnPointerClick(EventSystems.PointerEventData eventData) => isFocused = true;
    }

    public class LayoutElement : Behaviour
    {
        public float minHeight = -1;
    }

    public class VerticalLayoutGroup : Behaviour
    {
        public bool childForceExpandHeight = true;
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
