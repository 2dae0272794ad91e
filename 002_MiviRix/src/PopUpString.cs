/*
 * Serializable holder of a list of strings and a selected index; Value reads the entry at
 * selectedIndex, and ToString returns the same text.
 */
using System;
using UnityEngine;

[Serializable]
public class PopUpString
{
    public string[] possibleValues = {""};

    public PopUpString()
    {
    }

    /// <summary>
    /// Calling this with no arguments leaves an empty array, so Value falls back to the
    /// placeholder.
    /// </summary>
    public PopUpString(params string[] values)
    {
        possibleValues = values;
    }

    public bool dirty;

    public int selectedIndex;

    /// <summary>
    /// Any failure, such as an index outside the array or a null array, is caught, logged as a
    /// warning and replaced by a fixed placeholder string.
    /// </summary>
    public string Value
    {
        get
        {
            try
            {
                return possibleValues[selectedIndex];
            }
            catch (Exception e)
            {
                Debug.LogWarning("Popupstring fail:" + e);
                return "NOPOPUPSTRINGVALUE";
            }
        }
    }

    public override string ToString()
    {
        return Value;
    }
}
