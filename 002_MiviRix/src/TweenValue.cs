/*
 * Coroutine helpers that drive a value through a setter callback over time. Tween is the core; the
 * Vector, Color and transform variants feed it 0-to-1 progress, with ease-in-out when no curve is
 * given. Wobbler chains such tweens, IntengerCumulator steps an integer toward a moving target,
 * and PingPongFader never ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelriTo;
using UnityEngine;

public static class TweenValue {
    public static IEnumerator Tween(float originalValue, float targetValue, float tweenTime, Action<float> setTargetValue,
        AnimationCurve curve = null, Action onFinish = null) {
        
        
        // Time is added before each value is set, and the loop runs while currentTime <=
        // tweenTime. Example: tweenTime 1 and deltaTime 0.4 give 0.4, 0.8 and 1.2, and Mathf.Lerp
        // clamps the last to targetValue.
        float currentTime = 0;
        while (currentTime <= tweenTime) {
            currentTime += Time.deltaTime;
            setTargetValue(Mathf.Lerp(originalValue, targetValue, curve != null ? curve.Evaluate(currentTime / tweenTime) : currentTime / tweenTime));
            yield return null;
        }

        if (onFinish != null) {
            onFinish();
        }
    }

    public static IEnumerator TweenTransform2MatchPosNRot(Transform fromTrans, Transform toTrans, float time,
        Action onFinish = null,
        AnimationCurve curve = null) {
        float tweenProgress = 0;
        // The inner Tween is stepped by hand so that tweenProgress is fresh each frame. The start
        // pose is captured once, while toTrans is read every frame. onFinish runs inside the last
        // MoveNext, before the exact snap below.
        IEnumerator tween = Tween(0, 1, time, (x) => tweenProgress = x, curve, onFinish);
        Vector3 ogFromTransPos = fromTrans.position;
        Quaternion ogFromTransRot = fromTrans.rotation;
        while (tween.MoveNext()) {
            fromTrans.position = Vector3.Lerp(ogFromTransPos, toTrans.position, tweenProgress);
            fromTrans.rotation = Quaternion.Slerp(ogFromTransRot, toTrans.rotation, tweenProgress);
            yield return null;
        }

        fromTrans.position = toTrans.position;
        fromTrans.rotation = toTrans.rotation;
    }

    public static IEnumerator TweenVector3(Vector3 from, Vector3 to, float time, Action<Vector3> setValue,
        Action onFinish = null,
        AnimationCurve curve = null) {
        if (curve == null) {
            curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }

        // Not an iterator, so the default curve is set at call time; the 0-to-1 output picks the
        // point between from and to.
        return Tween(0, 1, time, (x) => setValue(Vector3.Lerp(from, to, x)), curve, onFinish);
    }
    public static IEnumerator TweenVector2(Vector2 from, Vector2 to, float time, Action<Vector2> setValue,
        Action onFinish = null,
        AnimationCurve curve = null) {
        if (curve == null) {
            curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }

        return Tween(0, 1, time, (x) => setValue(Vector2.Lerp(from, to, x)), curve, onFinish);
    }

    /// <summary> uses random insideunitsphere to calculate pos, which it sets to a global point + incoming sphere extents  </summary>
    public static IEnumerator Wobbler(Vector3 origin, Vector3 limits, float frequencyTime, Action<Vector3> setValue,
        Func<Vector3> getCurrentPos,
        Func<bool> wobbleWhile, Action onCycleFinish = null, AnimationCurve curve = null) {
        while (wobbleWhile()) {
            // Unity runs a yielded IEnumerator to its end, so wobbleWhile is checked only between
            // whole cycles. A final tween returns to origin and also calls onCycleFinish.
            yield return TweenVector3(getCurrentPos(), origin + limits.MultiplyAxises(UnityEngine.Random.insideUnitSphere),
                frequencyTime, setValue, onCycleFinish, curve);
        }

        yield return TweenVector3(getCurrentPos(), origin, frequencyTime, setValue, onCycleFinish, curve);
    }

    public static IEnumerator IntengerCumulator(int from, Func<int> getValue, Action<int> setValue, Action onFinish = null,
        bool infiniteCumulator = false) {
        int current = from;

        while (current != getValue() || infiniteCumulator) {
            int target = getValue();
            if (current - target == 0) {
                yield return new WaitForFixedUpdate();
                continue;
            }

            // Integer division gives the unit step: current 3 and target 7 give -(-4)/4 = 1. The
            // target is reread on every fixed step.
            int dir = -(current - target) / Mathf.Abs(current - target);
            current += dir;
            setValue(current);
            yield return new WaitForFixedUpdate();
        }

        if (onFinish != null) {
            onFinish();
        }
    }

    public static IEnumerator TweenColor(Color from, Color to, float time, Action<Color> setValue, Action onFinish = null,
        AnimationCurve curve = null) {
        if (curve == null) {
            curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }

        return Tween(0, 1, time, (x) => setValue(Color.Lerp(from, to, x)), curve, onFinish);
    }


    /// <summary> sets value over and over between max and min at cycletime second's intervals </summary>
    public static IEnumerator PingPongFader(Action<float> setValue, float cycleTime, float minVal, float maxVal) {
        // time runs from cycleTime down to 0 and back, so the value starts at maxVal, falls to
        // minVal over cycleTime seconds, then rises. There is no exit; the caller must stop it.
        float time = cycleTime;
        // Increments from cycleTime to 0
        int dir = -1;
        while (true) {
            if (time <= 0f) {
                dir = 1;
            } else if (time >= cycleTime) {
                dir = -1;
            }

            time += Time.deltaTime * dir;
            setValue(Mathf.Lerp(minVal, maxVal, time / cycleTime));
            yield return new WaitForFixedUpdate();
        }
    }
}
