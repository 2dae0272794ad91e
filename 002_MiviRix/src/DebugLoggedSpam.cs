/*
 * Suppresses repeated log messages: LogFiltered writes a message only the first time its text
 * appears, tracking seen texts in the spam list of a single DebugLoggedSpam instance.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DebugLoggedSpam : MonoBehaviour
{
    public List<string> spam = new List<string>();
    public static DebugLoggedSpam instance;
    public bool letAllThrough;
    private void Awake()
    {
        instance = this;
    }
}
public static class LogFiltered
{
    //Your spam message capture kernel
    public static void LogError(object spam, UnityEngine.Object context = null)
    {
        LogPrivate(spam, true, context);
    }
    public static void Log(object spam, UnityEngine.Object context = null)
    {
        LogPrivate(spam, false, context);
    }
    private static void LogPrivate(object spam, bool error, UnityEngine.Object context)
    {
        if (DebugLoggedSpam.instance == null)
        {
            // AddComponent runs Awake at once on this new active object, which sets instance
            // before the next line reads it.
            new GameObject() { name = "debugSpamListener" }.AddComponent<DebugLoggedSpam>();
        }
        // Messages are compared by ToString, so equal text from different sources counts as a
        // repeat; with letAllThrough everything is logged, yet the text is still appended.
        if (DebugLoggedSpam.instance.spam.Contains(spam.ToString()) && DebugLoggedSpam.instance.letAllThrough == false)
        {
            return;
        }
        else if (error == false)
        {
            Debug.Log(spam, context);
        }
        else
        {
            Debug.LogError(spam, context);
        }
        DebugLoggedSpam.instance.spam.Add(spam.ToString());
    }
}
