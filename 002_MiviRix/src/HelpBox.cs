/*
 * Property attribute that keeps the message string passed to its constructor.
 */
using UnityEngine;

public class HelpBox : PropertyAttribute
{
    public string message;

    public HelpBox(string message)
    {
        this.message = message;
    }
}
