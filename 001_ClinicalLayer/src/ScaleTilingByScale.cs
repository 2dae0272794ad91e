/*
 * Keeps texture tiling proportional to world scale, in the editor too: lossyScale x and z times
 * 0.25, so a scale of 8 gives a tiling of 2.
 */
using UnityEngine;

[ExecuteAlways]
public class ScaleTilingByScale : MonoBehaviour
{
    private void Update()
    {
        if (!transform.hasChanged)
        {
            return;
        }
        Vector3 vec = transform.lossyScale;

        GetComponent<Renderer>().material.mainTextureScale = new Vector2(vec.x, vec.z) * 0.25f;
    }
}
