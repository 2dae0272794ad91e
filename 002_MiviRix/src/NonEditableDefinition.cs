/*
 * Two property attributes: NonEditableField stores a Type, an optional height that defaults to -1
 * and a description that defaults to the text NaN; NonNullField carries no data at all.
 */
using System;
using UnityEngine;

public class NonEditableField : PropertyAttribute
{
    public Type type;
    public float height;
    public string description = "NaN";

    public NonEditableField(Type type, float height = -1, string description = "NaN")
    {
        this.type = type;
        this.height = height;
        this.description = description;
    }
}

public class NonNullField : PropertyAttribute
{
    public NonNullField()
    {
    }
}
