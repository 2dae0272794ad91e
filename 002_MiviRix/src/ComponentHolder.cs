/*
 * Lets other code fetch components from hand-filled inspector lists, by type or by string key, and
 * pass one stored object to a callback. Keyed entries hold typed Text and Image slots beside a
 * plain Component slot, and componentType picks which slot is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelriTo;

public class ComponentHolder : MonoBehaviour
{
    public enum ComponentType
    {
        Unspecified, Image, Text
    }

    [Serializable]
    public class ComponentWithStringKey
    {
        public ComponentType componentType;
        [SerializeField] Component component;
        [SerializeField] Text text;
        [SerializeField] Image image;

        public string key;

        /// <summary>
        /// Unspecified, or any other value, falls back to the plain component slot; a typed slot is
        /// used only when its type is chosen.
        /// </summary>
        public Component GetMyValue()
        {
            if (componentType == ComponentType.Image)
            {
                return image;
            }
            else if (componentType == ComponentType.Text)
            {
                return text;
            }
            else
            {
                return component;
            }
        }
    }
    public List<Component> components;
    public List<ComponentWithStringKey> componentsWithKeys;
    public object data;
    public Action<object> onDataSend;

    // Start is called before the first frame update
    void Start() { }

    /// <summary>
    /// Scans the whole list without stopping, so the last component castable to T wins; the result
    /// is null if none matches.
    /// </summary>
    public T GetCachedComponent<T>() where T : class
    {
        T comp = null;
        foreach (Component component in components)
        {
            if (component as T != null)
            {
                comp = component as T;
            }
        }
        return comp;
    }
    public T GetCachedComponent<T>(string key) where T : class
    {
        T comp = null;
        foreach (var component in componentsWithKeys)
        {
            // A later entry with the same key replaces an earlier result, even with null when its
            // value is not a T.
            if (component.key == key)
            {
                comp = component.GetMyValue() as T;
            }
        }
        return comp;
    }
    public void SendData()
    {
        if(onDataSend != null)
        {
            onDataSend(data);
        }
    }


}
