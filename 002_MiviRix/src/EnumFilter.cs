/*
 * Property attribute that keeps the Type passed to its constructor for later lookup.
 */
using System;
using UnityEngine;

public class EnumFilter : PropertyAttribute
{
    public Type type;

    public EnumFilter(Type type)
    {
        this.type = type;
    }
}
