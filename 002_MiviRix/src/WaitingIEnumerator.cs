/*
 * Throttles another enumerator. MoveNext advances the wrapped one only when more than waitTime
 * seconds have passed since the last advance; otherwise it returns true without advancing, so a
 * polling loop keeps going. VisualisingIenumerator also visualises each yielded
 * DebugVisualisationData for waitTime seconds, so shapes last until the next step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class WaitingIEnumeratorBase : IEnumerator {
    public float lastTime;
    public float waitTime;
    bool notFinished = true;
    float time;

    /// <summary>
    /// Once the inner enumerator ends, every later call returns false. Example: with waitTime 0.5
    /// and lastTime 0, nothing advances at 0.3, while at 0.6 it advances and lastTime becomes 0.6.
    /// </summary>
    public bool MoveNext() {
        if (!notFinished) {
            return false;
        }

        time = Time.time;
        if (time - lastTime > waitTime) {
            lastTime = time;
            return notFinished = SecretMoveNext();
        }

        return true;
    }

    protected abstract bool SecretMoveNext();
    public abstract void Reset();
    public abstract object Current { get; }
}

public class WaitingIEnumerator : WaitingIEnumeratorBase {
    public IEnumerator ienum;

    public WaitingIEnumerator(IEnumerator ienum, float waitTime) {
        this.waitTime = waitTime;
        this.ienum = ienum;
    }

    protected override bool SecretMoveNext() {
        return ienum.MoveNext();
    }

    public override void Reset() {
        throw new NotSupportedException();
    }

    public override object Current {
        get { throw new NotSupportedException(); }
    }
}

public class VisualisingIenumerator : WaitingIEnumeratorBase {
    public IEnumerator<DebugVisualisationData> ienum;

    public VisualisingIenumerator(IEnumerator<DebugVisualisationData> ienum, float waitTime) {
        this.waitTime = waitTime;
        this.ienum = ienum;
    }

    /// <summary>
    /// Visualise runs only for a real element, never after the end.
    /// </summary>
    protected override bool SecretMoveNext() {
        bool hasNext = ienum.MoveNext();
        if (hasNext)
            ienum.Current.Visualise(waitTime);

        return hasNext;
    }

    public override void Reset() {
        throw new NotSupportedException();
    }

    public override object Current {
        get { throw new NotSupportedException(); }
    }
}
