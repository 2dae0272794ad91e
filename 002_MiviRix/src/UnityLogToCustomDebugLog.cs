/*
 * Mirrors every Unity console message into the CustomDebugLog on this object, coloring errors and
 * warnings, and keeps a running count per log type.
 */
using System.Collections.Generic;
using UnityEngine;
using VelriTo;

public class UnityLogToCustomDebugLog : MonoBehaviour
{
    MiviRix.CustomDebugLog customDebugLog;
    Dictionary<int, int> logCounts = new Dictionary<int, int>();

    void OnEnable()
    {
        customDebugLog = GetComponent<MiviRix.CustomDebugLog>();
        // Subscribed here and removed in OnDisable, so a disabled component receives no messages
        // and is never subscribed twice.
        Application.logMessageReceived += LogMessageReceived;
    }
    void LogMessageReceived(string condition, string stackTrace, LogType type)
    {
        string format = "{0}";
        if (type == LogType.Exception || type == LogType.Error)
        {
            format = "<color=red>ERROR {0}</color>";
        }
        if (type == LogType.Warning)
        {
            format = "<color=yellow>WARNING {0}</color>";
        }
        customDebugLog.Log(string.Format(format, condition));
        RandomUtils.AddNewOrAddToOld<int>(logCounts, (int)type, 1);
        // The count is read after the update above and shown under the type name, such as
        // "Warning".
        customDebugLog.LogDynamic(type.ToString(), logCounts[(int)type].ToString());
    }
    void OnDisable()
    {
        Application.logMessageReceived -= LogMessageReceived;
    }
}
