using System;
using System.Collections.Generic;
using VelriTo;
using UnityEngine;

/// <summary>
/// Has a singleton instance on static level. The instance waits for notification that a component has had its Start called.
/// This //makes it possible to defer Start call of any Component, thus in turn making it possible to grab the reference
///   to any object that has been called, and then doing something afterwards.
/// Syntax: StartObserver.NotifyStart(this);        StartObserver.Listen(someOtherBehaviour,()=> { dothis...; });
/// </summary>
public class StartObserver : MonoBehaviour {
    public static StartObserver instance;
    public List<Component> started = new List<Component>();
    public List<ListenerData> listeners = new List<ListenerData>();

    /// <summary>
    /// A destroyed instance compares equal to null in Unity, so a fresh one is made then.
    /// </summary>
    private static void CreateNewInstanceIfNeeded() {
        if (instance == null) {
            instance = new GameObject("StartObserver").AddComponent<StartObserver>();
        }
    }

    public static void NotifyStart(Component component) {
        CreateNewInstanceIfNeeded();

        instance.started.Add(component);

        // Collected first so entries can be removed while iterating this copy rather than
        // listeners itself.
        var found = instance.listeners.FindAll((x) => {
            return instance.started.Contains(x.component);
        });

        foreach (var f in found) {
            f.callback.Invoke();
            instance.listeners.Remove(f);
        }
    }

    /// <summary>
    /// If the component already reported Start, the callback runs at once and is not stored.
    /// </summary>
    public static void Listen(Component component, Action callback) {
        CreateNewInstanceIfNeeded();

        if (instance.started.Contains(component)) {
            callback.Invoke();
            return;
        }

        instance.listeners.Add(new ListenerData(component, callback));
    }


    public class ListenerData {
        public Component component;
        public Action callback;

        public ListenerData(Component component, Action callback) {
            this.callback = callback;
            this.component = component;
        }
    }
}
