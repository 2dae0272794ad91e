/*
 * Keeps a static reference to one CheatInput, so any code can add commands, set the result text or
 * toggle the console without holding the component. Every call does nothing while no console has
 * been set, and Set replaces any earlier console.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiviRix
{
    public static class CurrentCheatInput
    {
        static CheatInput current;

        /// <summary>
        /// The value returned is the active state before the toggle, so true means the console has
        /// just been closed; an opened console gets its input field selected.
        /// </summary>
        public static bool ToggleActive()
        {
            // With no console set it returns false, the same value as when a console has just been
            // opened.
            if (current != null)
            {
                var justClosed = current.transform.gameObject.activeSelf;
                current.transform.gameObject.SetActive(!justClosed);
                if (!justClosed)
                {
                    EventSystem.current.SetSelectedGameObject(current.gameObject);
                    current.input.OnPointerClick(new PointerEventData(EventSystem.current));
                }
                return justClosed;
            }
            return false;
        }

        public static void Set(CheatInput cheatInput)
        {
            current = cheatInput;
        }

        /// <summary>
        /// Commands added before a console registers in its Awake are dropped, not queued.
        /// </summary>
        public static void AddCheat(string key, Action cheat)
        {
            if (current == null)
            {
                return;
            }
            current.AddCheat(key, cheat);
        }

        public static void AddReturningCheat(string key, Action<string> cheat)
        {
            if (current == null)
            {
                return;
            }
            current.AddReturningCheat(key, cheat);
        }

        /// <summary>
        /// Does nothing when no console is set.
        /// </summary>
        public static void SetResultText(string s)
        {
            if (current == null)
            {
                return;
            }
            current.result.text = s;
        }
    }
}
