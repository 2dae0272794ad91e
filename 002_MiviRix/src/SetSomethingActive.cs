/*
 * Toggles the target object's own active flag and fires onSetActiveEvent only when switching it
 * on; Start can hide the target first.
 */
using UnityEngine;
using UnityEngine.Events;

public class SetSomethingActive : MonoBehaviour {
    public UnityEvent onSetActiveEvent;
    public GameObject something;
    public bool setItNotActiveOnStart;

    public void SetIt() {
        if (!something.activeSelf) {
            something.SetActive(true);
            if (onSetActiveEvent != null) {
                onSetActiveEvent.Invoke();
            }
        } else {
            something.SetActive(false);
        }
    }

    void Start() {
        if (setItNotActiveOnStart) {
            something.SetActive(false);
        }
    }
}
