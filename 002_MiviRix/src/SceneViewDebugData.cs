/*
 * Holds a debug message and colour for the scene view on a component that also runs in edit mode.
 * Message exposes the stored text. ForceSetMessage replaces the text directly, and DicToString
 * rebuilds it from the keyed message dictionary.
 */
using System.Collections.Generic;
using VelriTo;
using UnityEngine;

/// <summary> for displaying debug info in scene view</summary>
[ExecuteInEditMode]
public class SceneViewDebugData : MonoBehaviour {
    [SerializeField] private string message;
    public Color color = Color.green;
    public bool enableInEditmode;
    private Dictionary<string, string> messages = new();
    private static int lastFrameDrew;
    private GUIStyle guistyle;
    public string Message => message;

    /// <summary>
    /// Reuses the shared builder from RandomUtils, so its Length is reset first; without the reset,
    /// earlier text would leak in. Each entry becomes one line, so {"hp": "3"} gives "hp: 3\n".
    /// </summary>
    private void DicToString() {
        var stringBuilder = RandomUtils.globalStringMaker;
        stringBuilder.Length = 0;
        foreach (KeyValuePair<string, string> pair in messages) {
            stringBuilder.Append(pair.Key);
            stringBuilder.Append(": ");
            stringBuilder.Append(pair.Value);
            stringBuilder.Append("\n");
        }

        message = stringBuilder.ToString();
    }

    public bool ShouldEarlyOut() {
        return true;
    }

    public static bool SceneViewIsVisibleMaybe => Time.frameCount - lastFrameDrew <= 2;

    public void AddLine(string key, object ob) {
        if (ShouldEarlyOut()) {
            return;
        }

        AddLine(key, ob.ToString());
    }

    public void AddLine(string key, string value = "") {
        if (ShouldEarlyOut()) {
            return;
        }
    }

    /// <summary>
    /// Bypasses the dictionary and replaces the whole text; a later DicToString overwrites it.
    /// </summary>
    public void ForceSetMessage(string s) {
        message = s;
    }

    public void RemoveLine(string key) {
        if (ShouldEarlyOut()) {
            return;
        }
    }
}
