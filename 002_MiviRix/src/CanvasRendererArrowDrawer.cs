/*
 * Draws one triangle into a CanvasRenderer each frame, shaped from the corners of a RectTransform,
 * with its width optionally copied from another drawer. CreateShadow clones the whole object and
 * gives the copy the shadow settings, so a shadow is a second drawer with its own material, width,
 * scale and animator.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriTo;

[System.Serializable]
public class ArrowShadowProperties
{
    public Material shadowMaterial;
    public RuntimeAnimatorController shadowAnimator;

    [Header("hack. you probly don't need to care about this stuff")]
    public float width = 10;
    public float scaleMul = 1.2f;
}

public class CanvasRendererArrowDrawer : MonoBehaviour {

	public Material material;
	public CanvasRenderer canvasRenderer;

	Vector3 a, b;
	Vector3[] fourCorners = new Vector3[4];
	public RectTransform rectTransform;
	public CanvasRendererArrowDrawer mirrorWidthFrom;

	public float width;
    public float alpha = 1;
    public float scaleMultiplier = 1;

    public ArrowShadowProperties shadowProperties;

    void Reset()
    {
        rectTransform = GetComponent<RectTransform>();
    }
    void Start()
    {
    }

    void Update()
	{
		if (mirrorWidthFrom != null)
		{
			width = mirrorWidthFrom.width;
		}

		Mesh mesh = new Mesh();
		rectTransform.GetLocalCorners(fourCorners);
		// GetLocalCorners fills bottom-left, top-left, top-right, bottom-right, so a is the
		// top-left corner and b is the bottom-right one scaled by scaleMultiplier. For a centred
		// 100x100 rect, a is (-50,50), b is (50,-50), and the apex a+b lands on the pivot (0,0).
		a = fourCorners[1];
		b = fourCorners[3] * scaleMultiplier;

		// midDir lies in the rect's plane at right angles to a-b, so the two base vertices sit
		// width units either side of a.
		Vector3 midDir = Vector3.Normalize(Vector3.Cross(a - b, Vector3.back));
		mesh.vertices = new Vector3[]
		{
			a + -midDir * width, a + b, a +  midDir * width
		};

		mesh.triangles = new int [] {1, 0, 2};

        material.color = material.color.WithTransparencyOf(alpha);

		canvasRenderer.materialCount = 1;
		canvasRenderer.SetMaterial(material, 0);
		canvasRenderer.SetMesh(mesh);
		Destroy(mesh);
	}

    [InspectorButton]
    void GetComponentCanvasRenderer()
    {
        canvasRenderer = GetComponent<CanvasRenderer>();
    }
    [ContextMenu("Create shadow")]
    void CreateShadow()
    {
        GameObject g = Object.Instantiate(gameObject);
        g.transform.SetParent(transform.parent,true);
        RandomUtils.CopyRectTransformTo(GetComponent<RectTransform>(),g.GetComponent<RectTransform>());
        g.GetComponent<CanvasRendererArrowDrawer>().material = shadowProperties.shadowMaterial;
        g.GetComponent<CanvasRendererArrowDrawer>().width = shadowProperties.width;
        g.GetComponent<CanvasRendererArrowDrawer>().scaleMultiplier = shadowProperties.scaleMul;
        // The clone must carry an Animator, because its controller is set without a null check.
        g.GetComponent<Animator>().runtimeAnimatorController = shadowProperties.shadowAnimator;
        g.name = name.Replace("white", "black");
    }
}
