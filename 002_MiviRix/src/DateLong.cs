/*
 * Marker property attribute that carries no data and only tags a field.
 */
using UnityEngine;

public class DateLong : PropertyAttribute
{
    public DateLong()
    {
    }
}
