/*
 * Shows an on-screen debug panel with two Text areas: a growing list of plain log lines, and a
 * table of key/value slots that are overwritten in place. LogDynamic stores a value and marks keys
 * whose value changed, so Refresh draws them in yellow; a coroutine clears those marks about a
 * second later. Every change rebuilds both texts from normalLogs and listenerSlots. On Awake the
 * panel can register itself with CurrentCustomLog and survive scene loads. LogTimeStamp writes
 * elapsed times from a stopwatch that starts at the first stamp.
 */
using System.Collections;
using System.Collections.Generic;
using VelriTo;
using UnityEngine;
using UnityEngine.UI;

namespace MiviRix
{
    public class CustomDebugLog : MonoBehaviour
    {
        /// <summary>
        /// Latest value for each dynamic key; each Refresh writes one row per entry.
        /// </summary>
        public Dictionary<string, string> listenerSlots = new Dictionary<string, string>();
        List<string> newKeys = new List<string>();
        string normalLogs = "";
        /// <summary>
        /// Counts Log calls since normalLogs was last emptied.
        /// </summary>
        int lines;
        public Text logText;
        public Text dynamic;
        public Text biggerDynamic;
        public bool setAsCurrentCustomLog = true;
        bool biggerEnabled = false;
        public static CustomDebugLog customDebugLog;
        public bool setNotActiveOnStart;
        public bool toggleWithKey;
        public KeyCode toggleKey;
        public bool dontDestroyOnLoad;

        void Awake()
        {
            if (setAsCurrentCustomLog)
                CurrentCustomLog.Set(this);

            if (dontDestroyOnLoad)
                DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Swaps the two Text references, so later Refresh calls write into the panel now shown,
        /// and hides the other. logText is hidden when the bigger panel becomes active.
        /// </summary>
        public void SwitchToBiggerDynamicPanel()
        {
            var previousBiggerDynamic = biggerDynamic;
            biggerDynamic = dynamic;
            dynamic = previousBiggerDynamic;
            biggerEnabled = !biggerEnabled;
            dynamic.gameObject.SetActive(true);
            biggerDynamic.gameObject.SetActive(false);
            if (biggerEnabled)
            {
                logText.gameObject.SetActive(false);
            }
        }

        public System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

        void Start()
        {
            // The first time stamp starts the stopwatch, so later stamps are measured from here.
            LogTimeStamp(this, "start");
            if (toggleWithKey)
            {
                // Only in debug builds, the key toggle is registered through InvokeAction. Its
                // condition is toggleKey being released, and its action flips this object's active
                // state.
                if (Debug.isDebugBuild)
                    InvokeAction.Invoke(() => Input.GetKeyUp(toggleKey), () => gameObject.SetActive(!gameObject.activeSelf), true, false);
            }

            if (setNotActiveOnStart)
            {
                gameObject.SetActive(false);
            }
            else
            {
                // Runs only when the panel stays active, because a coroutine cannot be started on
                // an inactive object.
                StartCoroutine(LogStartUpTime());
            }
        }
        IEnumerator LogStartUpTime()
        {
            // Logs a second stamp after the first physics step, showing the time from Start to it.
            yield return new WaitForFixedUpdate();
            LogTimeStamp(this, "Fixed update");
        }

        public void Refresh(string changedKey)
        {
            if (!newKeys.Contains(changedKey))
                newKeys.Add(changedKey);
            Refresh();
            // The clearing flag keeps one ClearNew running at a time, so keys changed during the
            // wait are cleared with the earlier ones. When the object is inactive, no coroutine
            // starts, and the marks stay until an active change.
            if (!clearing && gameObject.activeSelf)
                StartCoroutine(ClearNew());
        }

        bool clearing = false;

        private IEnumerator ClearNew()
        {
            clearing = true;
            yield return new WaitForSeconds(1);
            // Only the marks are cleared; the yellow stays on screen until the next Refresh
            // redraws the text.
            newKeys.Clear();
            clearing = false;
        }

        public void Refresh()
        {
            logText.text = normalLogs + "\n";
            dynamic.text = "";
            foreach (var item in listenerSlots)
            {
                if (newKeys.Contains(item.Key))
                {
                    dynamic.text += "\n<color=yellow>" + item.Key + "\t" + item.Value + "</color>";
                }
                else
                {
                    dynamic.text += "\n" + item.Key + "\t" + item.Value;
                }
            }
        }

        public void Log(string log)
        {
            lines++; 
            // On the 200th call since the last reset, the text is emptied and then receives that
            // line, so normalLogs stays at about 200 lines or fewer.
            if (lines == 200)
            {
                lines = 0;
                normalLogs = "";
            }
            normalLogs += "\n" + log;
            Refresh();
        }

        public void LogDynamic(string key, string logData)
        {
            // replaced is true for a new key or a changed value, so only those are highlighted; an
            // unchanged value just redraws.
            var replaced = !listenerSlots.ContainsKey(key) || logData != listenerSlots[key];
            listenerSlots.AddOrChangeDictionaryValue(key, logData);
            if (replaced)
            {
                Refresh(key);
                return;
            }
            Refresh();
        }

        public void LogTimeStamp(object caller, string message = "")
        {
            if (!stopWatch.IsRunning)
                stopWatch.Start();
            Log($"Time stamp: {stopWatch.ElapsedMilliseconds}, caller {caller.ToString()} {message}");
        }
    }
}
