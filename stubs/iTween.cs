// Stand-in for the iTween plug-in (not its code): the two calls the scripts make, run as a
// component on the target with the stand-in's coroutines.
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>Fades the colour of the object's renderers' materials to color over time.</summary>
    public static void ColorTo(GameObject target, Color color, float time)
    {
        var tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.Fade(color, time));
    }

    bool shaking;

    /// <summary>
    /// Shakes the object's position by up to amount, easing out, then puts it back. While a shake
    /// runs, a new one is not started, so the object returns to where it was before the first.
    /// </summary>
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        if (target.GetComponents<iTween>().Any(t => t.shaking)) return;
        var tween = target.AddComponent<iTween>();
        tween.shaking = true;
        tween.StartCoroutine(tween.Shake(amount, time));
    }

    IEnumerator Fade(Color color, float time)
    {
        var materials = GetComponentsInChildren<Renderer>(true).Select(r => r.material).ToArray();
        var from = materials.Select(m => m.color).ToArray();
        for (float t = 0; ; t += Time.deltaTime)
        {
            float k = time > 0 ? Mathf.Clamp01(t / time) : 1f;
            for (int i = 0; i < materials.Length; i++) materials[i].color = Color.Lerp(from[i], color, k);
            if (k >= 1f) break;
            yield return null;
        }
        Destroy(this);
    }

    IEnumerator Shake(Vector3 amount, float time)
    {
        var origin = transform.localPosition;
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            float left = 1f - t / time;
            transform.localPosition = origin + Vector3.Scale(amount * left, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)));
            yield return null;
        }
        transform.localPosition = origin;
        Destroy(this);
    }
}
