/*
 * On enable, the main camera renders with the given replacement shader, matched by the RenderType
 * tag.
 */
using UnityEngine;

public class TrySetMainCamBlackAndWhite : MonoBehaviour
{
    public Shader blackWhiteShader;

    private void OnEnable()
    {
        Camera.main.SetReplacementShader(blackWhiteShader, "RenderType");
    }

}
