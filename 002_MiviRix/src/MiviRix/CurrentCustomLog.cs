/*
 * Static front for one CustomDebugLog, so code can write to the on-screen log without holding the
 * component. Plain log lines written before a logger is set are buffered. They are replayed in
 * order ahead of the next line once a logger exists. Dynamic key values are dropped instead.
 */
using System.Collections.Generic;

namespace MiviRix
{
    public static class CurrentCustomLog
    {
        public static CustomDebugLog current;
        static List<string> toBeDebugLogged = new List<string>();

        public static void ToggleActive()
        {
            if (current != null)
                current.transform.gameObject.SetActive(!current.transform.gameObject.activeSelf);
        }

        public static void Set(CustomDebugLog logger)
        {
            current = logger;
        }

        public static bool Exists
        {
            get
            {
                return current != null;
            }
        }

        /// <summary>
        /// Calls ToString, so a null argument throws NullReferenceException.
        /// </summary>
        public static void Log(object log)
        {
            Log(log.ToString());
        }

        public static void Log(string log)
        {
            if (current != null)
            {
                // Only a later Log call empties the buffer, not Set, so queued lines stay unseen
                // until something else is logged.
                if (toBeDebugLogged.Count > 0)
                {
                    foreach (var message in toBeDebugLogged)
                    {
                        current.Log(message);
                    }
                }
                toBeDebugLogged.Clear();
                current.Log(log);
                return;
            }
            toBeDebugLogged.Add(log);
        }

        public static void LogDynamic(string key, object logData)
        {
            LogDynamic(key, logData.ToString());
        }

        public static void LogDynamic(string key, string logData)
        {
            if (current == null)
            {
                return;
            }
            current.LogDynamic(key, logData);
        }

        /// <summary>
        /// Reads the current logger's stopwatch, so it throws NullReferenceException when no logger
        /// is set.
        /// </summary>
        public static long StopWatchEllapsedMilliseconds
        {
            get
            {
                return current.stopWatch.ElapsedMilliseconds;
            }
        }
    }
}
