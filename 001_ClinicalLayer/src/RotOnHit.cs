/*
 * Turns this object a quarter turn about its local Z axis when a ball hits one of the listed
 * reporters. Hits on rotRightFroms give -90 degrees and hits on rotLeftFroms give +90. Start
 * subscribes to each reporter's onWasHit. While a turn runs, the rotting flag drops new hits and
 * the reporters' colliders are disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotOnHit : MonoBehaviour
{
    public List<OnHitReporter> rotRightFroms;
    public List<OnHitReporter> rotLeftFroms;

    public AnimationCurve rotCurv;
    private void Start()
    {
        foreach (var g in rotRightFroms)
        {
            g.onWasHit += HitGoRight;
        }
        foreach (var f in rotLeftFroms)
        {
            f.onWasHit += HitGoLeft;
        }
    }

    void ToggleColl(bool to)
    {
        foreach (var g in rotRightFroms)
        {
            g.GetComponent<Collider>().enabled = to;
        }
        foreach (var f in rotLeftFroms)
        {
            f.GetComponent<Collider>().enabled = to;
        }
    }

    private void HitGoLeft()
    {
        StartRotTo(1f);
    }

    private void HitGoRight()
    {
        StartRotTo(-1);
    }

    private void StartRotTo(float rot)
    {
        if (rotting)
        {
            Debug.LogWarning("ALEADY ROTTIN", this);
            return;
        }
        float rotDelta = rot * 90;
        StartCoroutine(Rotting(rotDelta));
    }
    bool rotting;

    IEnumerator Rotting(float rotDeltaToApply)
    {
        rotting = true;
        ToggleColl(false);
        float prog = 0;
        float rotSpeed = 3f;
        Quaternion startRot = transform.rotation;
        // Multiplying on the right applies the offset in local space, so the turn is around the
        // object's current local Z axis.
        Quaternion toRot = transform.rotation * Quaternion.Euler(0, 0, rotDeltaToApply);
        while (true)
        {
            // At rotSpeed 3, prog passes 1 after about 0.33 s. The last step is clamped to 1 so
            // that rotCurv is evaluated at its end; the final rotation then rests on toRot when
            // the curve ends at 1.
            prog += Time.deltaTime * rotSpeed;
            bool finished = false;
            if (prog > 1)
            {
                finished = true;
                prog = 1;
            }
            float val = rotCurv.Evaluate(prog);
            transform.rotation = Quaternion.Slerp(startRot, toRot, val);
            if (finished)
            {
                break;
            }
            yield return null;
        }
        rotting = false;
        ToggleColl(true);

    }

    void Update()
    {
    }
}
