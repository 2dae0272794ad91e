/*
 * Property attribute that pairs a Type with the name of a method, held as a string.
 */
using System;
using UnityEngine;

public class PropertyButton : PropertyAttribute
{
    public string invokedMethodName;

    public Type type;

    public PropertyButton(Type type, string invokedMethodName)
    {
        this.invokedMethodName = invokedMethodName;
        this.type = type;
    }
}
