using UnityEngine;

/**
 * Simple Black-and-White postprocessing effect.
 * Will desaturate a given image a that amound.
 */
[ExecuteInEditMode]
public class BWEffect : MonoBehaviour
{
	public float intensity;

	private Material material;
	
	// Creates a private material used to the effect
	void Awake ()
	{
		material = new Material(Shader.Find("OnlyBlackAndWhiteShader"));
	}

	void OnDestroy ()
	{
		DestroyImmediate (material);
	}



	// Postprocess the image
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{

		// At zero intensity the frame is copied unchanged and the shader pass is skipped.
		if (intensity == 0) {
			Graphics.Blit (source, destination);
			return;
		}

		// Larger values blend further towards black and white.
		material.SetFloat ("_bwBlend", intensity);
		Graphics.Blit (source, destination, material);
	}
}
