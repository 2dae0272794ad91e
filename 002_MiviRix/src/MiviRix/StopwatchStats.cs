/*
 * Measures how long named code sections take by splitting one stopwatch timeline into back-to-back
 * intervals: starting an interval ends the one before it. The static globalStats collects the
 * intervals. TryEndInterval opens an UNMAPPED interval for time outside named sections and
 * schedules one delayed LogResults. LogResults prints the summed time per name to the Unity
 * console, after which globalStats is replaced by a fresh instance with a new stopwatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTo;
using UnityEngine;

namespace MiviRix
{
    public class StopwatchStats
    {
        public static StopwatchStats globalStats = new StopwatchStats();
        /// <summary>
        /// Set once a delayed log is scheduled, so repeated TryEndInterval calls schedule it only
        /// once; LogResults clears it.
        /// </summary>
        static bool logging = false;

        public static void TryBeginInterval(string name, bool callStack)
        {
            globalStats.BeginInterval(name, callStack);
        }

        public static void TryEndInterval()
        {
            globalStats.BeginInterval("UNMAPPED", false);
            if (!logging)
                InvokeAction.Invoke(LogDelayed, 0f, false, false);
            logging = true;
        }

        private static void LogDelayed()
        {
            globalStats.LogResults();
            globalStats = new StopwatchStats();
        }

        public System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
        public List<DiagnosticsInterval> intervals = new List<DiagnosticsInterval>();

        public void BeginInterval(string name, bool callStack)
        {
            var currentStamp = stopWatch.ElapsedMilliseconds;
            // Closes the previous interval at this moment, so intervals follow each other without
            // gaps.
            if (intervals.Any())
                intervals.Last().endStampMs = currentStamp;
            var interval = new DiagnosticsInterval();
            intervals.Add(interval);
            interval.name = name;
            if (callStack)
                interval.stackTrace = new System.Diagnostics.StackTrace();
            // Read after the stack trace is captured, so the capture time falls between the two
            // intervals and counts in neither.
            interval.startedStampMs = stopWatch.ElapsedMilliseconds;
        }

        public void LogResults()
        {
            logging = false;
            // Needs at least one interval, because Last throws on an empty list.
            intervals.Last().endStampMs = stopWatch.ElapsedMilliseconds;
            // Groups by name, plus stack trace when one was captured, and sorts ascending so the
            // costliest group prints last. For example, A 3ms, B 5ms, A 4ms prints B at 5ms with 1
            // call, then A at 7ms with 2 calls.
            foreach (var entry in intervals.GroupBy(x => x.GetLongName())
                .Select(x => new { group = x, timeTaken = x.Sum(y => y.EllapsedMillis) }).OrderBy(x => x.timeTaken))
            {
                Debug.Log($"{entry.timeTaken}ms, calls during frame:{entry.group.Count()} {entry.group.Key} {DateTime.Now.ToString("HH:mm:ss")}");
            }
        }
    }

    public class DiagnosticsInterval
    {
        public string name;
        public System.Diagnostics.StackTrace stackTrace { get; set; }
        public long endStampMs { get; set; }
        public long startedStampMs { get; set; }

        /// <summary>
        /// endStampMs is zero until the interval is closed, so an open interval gives a negative
        /// value.
        /// </summary>
        public long EllapsedMillis
        {
            get
            {
                return endStampMs - startedStampMs;
            }
        }

        /// <summary>
        /// With a stack trace, the same name reached from different call paths forms separate
        /// groups.
        /// </summary>
        public string GetLongName()
        {
            if (stackTrace != null)
            {
                return name + " " + stackTrace.ToStringLong();
            }
            return name;
        }
    }
}
