/*
 * Builds a vertical list under this object, either from strings via MakeStaticList or from ready
 * RectTransforms via MakeGenericList. Each string becomes an item with a LayoutElement minimum
 * height and a stretched child Text styled from settings; MakeGenericList then parents every item
 * under a fresh VerticalLayoutGroup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using VelriTo;

public class ListSpawner : MonoBehaviour
{
    [Serializable]
    public class ListSpawnerSettings
    {
        public Font font;
        public Color fontColor = Color.black;
        public float minimunHeight = 25;
        public int fontSize = 12;
        public bool scrollable;
    }

    public ListSpawnerSettings settings = new ListSpawnerSettings();
    [ContextMenu("test")]
    void TestList()
    {
        List<string> list = new List<string>();
        list.AddMultiple("penis", "kyrpä", "vittu");
        MakeStaticList(list);
    }

    public List<RectTransform> listItems = new List<RectTransform>();
    GameObject layoutParent;
    /// <summary>
    /// Passed settings replace the stored ones for this and later calls. Old items are destroyed
    /// first and new ones go into the same listItems, so MakeGenericList sees its own list and
    /// keeps them.
    /// </summary>
    public void MakeStaticList(List<string> data, ListSpawnerSettings listSettings = null)
    {
        listItems.DestroyGameObjectsAndClear();

        if (listSettings != null) { settings = listSettings; }
        if (settings.scrollable)
        {
            throw new System.NotImplementedException();
        }
        for (int i = 0; i < data.Count; i++)
        {
            GameObject item = new GameObject();
            listItems.Add(item.AddComponent<RectTransform>());
            LayoutElement layout = item.AddComponent<LayoutElement>();
            layout.minHeight = settings.minimunHeight;
            GameObject child = new GameObject();
            child.transform.SetParent(item.transform);
            ZeroRectTransform(child.AddComponent<RectTransform>());
            Text txt = child.AddComponent<Text>();
            txt.text = data[i];
            txt.font = settings.font;
            txt.color = settings.fontColor;
            txt.fontSize = settings.fontSize;
        }
        MakeGenericList(listItems);
    }
    public void MakeGenericList(List<RectTransform> listItems)
    {
        // A different list is adopted by reference after the current items are destroyed.
        if (this.listItems != listItems)
        {
            this.listItems.DestroyGameObjectsAndClear();
            this.listItems = listItems;
        }
        // A new parent with a vertical layout is made on every call; the old one is destroyed.
        if (layoutParent != null) Destroy(layoutParent);
        GameObject parent = layoutParent = new GameObject();
        RectTransform parentRT = parent.AddComponent<RectTransform>();
        parent.transform.SetParent(transform);
        ZeroRectTransform(parentRT);
        VerticalLayoutGroup layoutGroup = parent.AddComponent<VerticalLayoutGroup>();
        // Without force-expand, items keep their LayoutElement height instead of sharing the
        // parent's height.
        layoutGroup.childForceExpandHeight = false;
        foreach (RectTransform rt in listItems)
        {
            rt.SetParent(parent.transform);
        }
    }

    /// <summary>
    /// Stretches the rect to fill its parent exactly: anchors 0..1 with zero offsets.
    /// </summary>
    public static void ZeroRectTransform(RectTransform rect)
    {
        rect.anchorMax = Vector2.one;
        rect.anchorMin = Vector2.zero;
        rect.anchoredPosition = Vector2.zero;
        rect.sizeDelta = Vector2.zero;
    }
}
