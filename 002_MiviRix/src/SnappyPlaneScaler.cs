using UnityEngine;

/// <summary>
/// Both Unity messages are empty, so the component has no effect.
/// </summary>
public class SnappyPlaneScaler : MonoBehaviour {
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }
}
