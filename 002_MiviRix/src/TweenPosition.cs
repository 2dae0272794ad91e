/*
 * Moves this transform from one stored world position to another over duration, using
 * TweenValue.TweenVector3 with its default ease-in-out. Start snaps to from first, and the
 * inspector buttons capture the current position.
 */
using VelriTo;
using UnityEngine;

public class TweenPosition : MonoBehaviour {
    public Vector3 from;
    public Vector3 to;
    public float duration;
    public bool doOnStart;
    public bool doOnEnable;

    void Start() {
        transform.position = from;
        if (doOnStart) {
            StartTween();
        }
    }

    private void OnEnable() {
        if (doOnEnable) {
            StartTween();
        }
    }

    public void StartTween() {
        Debug.Log("start tween");
        StartCoroutine(TweenValue.TweenVector3(from, to, duration, (Vector3 x) => transform.position = x));
    }

    [InspectorButton]
    void GrabFrom() {
        from = transform.position;
    }
     [InspectorButton]
    public void GrabTo() {
        to = transform.position;
    }
}
