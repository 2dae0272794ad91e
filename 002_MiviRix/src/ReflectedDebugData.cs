/*
 * Two plain attributes with no data, usable only as markers.
 */
using System;

public class ReflectedDebugData : Attribute
{
    public ReflectedDebugData()
    {
    }
}

public class DebugDataReflectorInvokedMethod : Attribute
{
    public DebugDataReflectorInvokedMethod()
    {
    }
}
