/*
 * Replaces the camera's rendered image with toBlit, ignoring the source frame.
 */
using UnityEngine;

public class Blitt : MonoBehaviour
{
    public RenderTexture toBlit;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(toBlit, destination);
    }
}
