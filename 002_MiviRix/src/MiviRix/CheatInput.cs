/*
 * Runs typed console commands. Other code registers named actions, and Run looks up what is typed
 * in the InputField and invokes the matching action; if nothing matches, it rewrites the input
 * with a suggested key. Two dictionaries keep commands apart by whether they take the typed text
 * as an argument. The component registers itself with CurrentCheatInput on Awake. Other code adds
 * commands through CurrentCheatInput, and the toggleDebugConsoles command shows or hides this
 * console and the custom log together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriTo;
using UnityEngine.EventSystems;

namespace MiviRix
{
    public class CheatInput : MonoBehaviour
    {
        /// <summary>
        /// Commands that receive the full lowercased input line, keyed by their first word.
        /// </summary>
        private Dictionary<string, Action<string>> returningCheatDictionary = new Dictionary<string, Action<string>>();

        /// <summary>
        /// Commands without arguments, matched against the whole lowercased input.
        /// </summary>
        private Dictionary<string, Action> nonReturningCheatDictionary = new Dictionary<string, System.Action>();
        public InputField input;
        public Text result;
        public bool setNotActiveOnStart;

        /// <summary>
        /// Argument-taking keys come first in this list, so a search that takes the first hit
        /// prefers them.
        /// </summary>
        List<string> AllKeys
        {
            get
            {
                var list = returningCheatDictionary.Keys.ToList();
                list.AddRange(nonReturningCheatDictionary.Keys.ToList());
                return list;
            }
        }

        void Awake()
        {
            CurrentCheatInput.Set(this);
        }

        void ToggleDebugConsoles(string command)
        {
            CurrentCheatInput.ToggleActive();
            CurrentCustomLog.ToggleActive();
        }

        public void ClearCheats()
        {
            nonReturningCheatDictionary.Clear();
            returningCheatDictionary.Clear();
        }

        private void OnEnable()
        {
            // Selecting the object and simulating a click on the field focuses the input, so
            // typing goes straight into it when the console is shown.
            EventSystem.current.SetSelectedGameObject(gameObject);
            input.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        void Start()
        {
            RandomUtils.AddOrChangeDictionaryValue(returningCheatDictionary, "toggleDebugConsoles".ToLower(), ToggleDebugConsoles);
            // The console starts hidden when setNotActiveOnStart is set or in a debug build;
            // ToggleActive can show it.
            if (setNotActiveOnStart || Debug.isDebugBuild)
            {
                gameObject.SetActive(false);
            }
        }

        public void AddCheat(string key, Action cheat)
        {
            // Keys are stored in lowercase to match Run, which lowercases the input before each
            // lookup.
            key = key.ToLower();
            nonReturningCheatDictionary.AddOrChangeDictionaryValue(key, cheat);
        }

        public void AddReturningCheat(string key, Action<string> cheat)
        {
            key = key.ToLower();
            returningCheatDictionary.AddOrChangeDictionaryValue(key, cheat);
        }

        /// <summary>
        /// Commands that take a string argument are checked first, by the input's first word; they
        /// receive the whole lowercased input.
        /// </summary>
        public void Run()
        {
            string commandWord = input.text.ToLower().Split(' ')[0];
            if (returningCheatDictionary.ContainsKey(commandWord))
            {
                result.text = "OK!";
                returningCheatDictionary[commandWord].Invoke(input.text.ToLower());
                return;
            }
            // Here the whole line is the key, so "reset 1" does not find a command named "reset".
            if (nonReturningCheatDictionary.ContainsKey(input.text.ToLower()))
            {
                result.text = "OK!";
                nonReturningCheatDictionary[input.text.ToLower()].Invoke();
                return;
            }

            RandomUtils.MatchData.MatchResultType matchResult;
            // When no command matched, CheckMatch is asked for a completion against all keys.
            var completion = RandomUtils.CheckMatch(AllKeys, input.text, out matchResult, true);

            bool inputFilled = false;
            // If CheckMatch finds nothing, the first key containing the typed text is put into the
            // field; for example, "debug" fills in "toggledebugconsoles". The result text is left
            // unchanged in that case.
            if (matchResult == RandomUtils.MatchData.MatchResultType.NotFound)
            {
                var containingKey = AllKeys.FirstOrDefault(x => x.ToLower().Contains(input.text.ToLower()));
                if (!string.IsNullOrEmpty(containingKey))
                {
                    input.text = containingKey;
                    inputFilled = true;
                }
            }

            if (!inputFilled)
            {
                input.text = completion;
                result.text = matchResult.ToString();
            }
        }
    }
}
