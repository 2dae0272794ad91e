using System;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty stand-in engine at time zero.
/// </summary>
public abstract class StandInTest : IDisposable
{
    protected StandInTest()
    {
        Debug.printToConsole = false;
        StandIn.Reset();
    }

    public void Dispose() => StandIn.Reset();
}
