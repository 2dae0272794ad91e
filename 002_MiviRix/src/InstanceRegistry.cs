/*
 * Keeps a global list of registered objects for each exact runtime type. The lists belong to a
 * single InstanceRegistry component, which the first Register call creates when none is enabled
 * yet. Objects add themselves with Register and remove themselves with DeRegister, and other code
 * reads a type's list through GetInstanceCollection. The quitting flags let callers tell when the
 * registry is missing or the application is shutting down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InstanceRegistry : MonoBehaviour
{
    static InstanceRegistry instance;

    public Dictionary<System.Type, List<object>> registry = new Dictionary<System.Type, List<object>>();

    static bool appQuit;
    public static bool ApplicationQuitting => appQuit;
    void OnApplicationQuit()
    {
        appQuit = true;
    }
    private void OnEnable()
    {
        if (instance == null)
            instance = this;
    }
    public static void TryCreateInstance()
    {
        if(instance == null)
        {
            instance = new GameObject("Instance Registry").AddComponent<InstanceRegistry>();
        }
    }
    public static void Register(object obj)
    {
        TryCreateInstance();

        System.Type type = obj.GetType();
        if (!instance.registry.ContainsKey(type))
            instance.registry.Add(type, new List<object>());

        // A duplicate registration is logged and not added, so each object appears at most once
        // per list.
        if(!instance.registry[type].Contains(obj))
            instance.registry[type].Add(obj);
        else
            Debug.LogError("registy already contains " + obj);

    }
    public static bool ApplicationQuittingOrInstanceNull => instance == null || appQuit;
    public static void DeRegister(object obj)
    {
        if (instance == null)
            return;

        List<object> collection;
        if(instance.registry.TryGetValue(obj.GetType(), out collection))
        {
            collection.Remove(obj);
        }
    }
    public class InstanceCollection<T> : IEnumerable<T> where T : class
    {
        public List<object> objectsList;

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < objectsList.Count; i++)
            {
                yield return objectsList[i] as T;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public static InstanceCollection<T> GetInstanceCollection<T>(T sample) where T : class
    {
        if (instance == null)
            return null;
        // The list is looked up by sample's runtime type, which must already have been registered.
        // The collection holds that same list, not a copy, so later Register and DeRegister calls
        // show up while it is enumerated.
        return new InstanceCollection<T> { objectsList = instance.registry[sample.GetType()] };
    }
}
