using System;
using System.Collections;
using UnityEngine;

namespace VelriTo
{
    public class InvokeData
    {
        public Action action;
        public float duration;
    }

    /// <summary>
    /// Runs timed work on its own GameObject, which it removes once the work is done.
    /// </summary>
    public class ActionTaskHandler : MonoBehaviour
    {
        public void Invoke(InvokeData invokeData)
        {
            StartCoroutine(Invoking(invokeData));
        }

        IEnumerator Invoking(InvokeData invokeData)
        {
            yield return new WaitForSeconds(invokeData.duration);
            invokeData.action();
            Destroy(gameObject);
        }

        public Coroutine StartSomeCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }
    }

    /// <summary>
    /// Calls an action later, from a handler of its own, so the caller may deactivate itself.
    /// </summary>
    public static class InvokeAction
    {
        /// <summary>
        /// Runs action on each frame when returns true, checked from the next frame on; without
        /// repeat, only the first time.
        /// </summary>
        public static ActionTaskHandler Invoke(Func<bool> when, Action action, bool repeat, bool dontDestroyOnLoad)
        {
            return Run(WaitingFor(when, action, repeat), dontDestroyOnLoad);
        }

        /// <summary>
        /// Runs action after delay seconds; with repeat, every delay seconds.
        /// </summary>
        public static ActionTaskHandler Invoke(Action action, float delay, bool repeat, bool dontDestroyOnLoad)
        {
            return Run(Delaying(action, delay, repeat), dontDestroyOnLoad);
        }

        static ActionTaskHandler Run(IEnumerator routine, bool dontDestroyOnLoad)
        {
            ActionTaskHandler handler = new GameObject("InvokeAction").AddComponent<ActionTaskHandler>();
            if (dontDestroyOnLoad)
                UnityEngine.Object.DontDestroyOnLoad(handler.gameObject);
            handler.StartSomeCoroutine(Finishing(routine, handler));
            return handler;
        }

        static IEnumerator Finishing(IEnumerator routine, ActionTaskHandler handler)
        {
            yield return routine;
            UnityEngine.Object.Destroy(handler.gameObject);
        }

        static IEnumerator WaitingFor(Func<bool> when, Action action, bool repeat)
        {
            do
            {
                // Never inside Invoke: the caller holds the handler before the action can run
                // (GenericSettingsPanel's action makes a new handler while it holds none).
                yield return null;
                while (!when())
                {
                    yield return null;
                }
                action();
            } while (repeat);
        }

        static IEnumerator Delaying(Action action, float delay, bool repeat)
        {
            do
            {
                yield return new WaitForSeconds(delay);
                action();
            } while (repeat);
        }
    }
}
