/*
 * While the tracker is active and showDebugData is on, each frame appends the tracker's per-frame
 * and normalized progress deltas to two rolling lists. Each list is then written into its own UI
 * label as newline-separated text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace ClinicalLayer
{
    public class PlayerProgressMoverExample : MonoBehaviour
    {
        public float speedMod = 0.2f;
        public bool showDebugData;
        public MoveRepeatTracker tracker;
        public Text frameproglog;
        public Text normalizedproglog;
        public List<string> frameprogs = new List<string>();
        public List<string> normalizedprogs = new List<string>();




        void Update()
        {
            if (!tracker.trackingActive) return;
            if (showDebugData)
            {
                frameprogs.Add("" + tracker.frameProgressDelta);
                // Dropping the oldest entry once the count reaches 51 keeps at most 50 values, so
                // each label shows roughly the last 50 frames.
                if (frameprogs.Count > 50) frameprogs.RemoveAt(0);
                StringBuilder sb = new StringBuilder();
                foreach (var fp in frameprogs)
                {
                    sb.AppendLine(fp);
                }
                frameproglog.text = sb.ToString();
                normalizedprogs.Add("" + tracker.normalizedProgressDelta);
                if (normalizedprogs.Count > 50) normalizedprogs.RemoveAt(0);
                sb = new StringBuilder();
                foreach (var fp in normalizedprogs)
                {
                    sb.AppendLine(fp);
                }
                normalizedproglog.text = sb.ToString();
                // After the first second of play time, the characters of the first text line are
                // cut from the front of each label's text.
                if (Time.time > 1.0f)
                {
                    frameproglog.text = frameproglog.text.Remove(0, frameproglog.text.Split('\n')[0].Length);

                    normalizedproglog.text = normalizedproglog.text.Remove(0, normalizedproglog.text.Split('\n')[0].Length);
                }
            }

        }
    }

}
