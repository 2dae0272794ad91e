/*
 * Builds a straight quad line across this RectTransform and shows it through its CanvasRenderer,
 * either on demand or every frame while onUpdate is set.
 */
using UnityEngine;
using VelriTo;
public class CanvasLineDrawer : MonoBehaviour
{
    public Vector3 normalDir = Vector3.forward;
    public float width = 10;
    public CanvasRenderer canvasRenderer;
    public Material material;
    public bool onUpdate = false;

    [InspectorButton]
    void ClearRenderer()
    {
        canvasRenderer.Clear();
    }
    private void Update()
    {
        if (onUpdate) { DoIt(); }
    }
    [InspectorButton]
    public void DoIt()
    {
        RectTransform rect = GetComponent<RectTransform>();
        canvasRenderer = GetComponent<CanvasRenderer>();
        // Half the world size as a vector with z of zero, so the line runs from -half to +half,
        // between opposite corners about the local origin.
        Vector3 halfDimension = new Vector3(rect.GetWorldWidth(), rect.GetWorldHeight()) * 0.5f;
        ElrovikMeshGeneration.MeshGenerationData mgd = QuadLine.GetQuadLine(-halfDimension, halfDimension,width,normalDir);
        // The renderer is cleared before the new mesh is set, and canvasRenderer is assigned just
        // above because ClearRenderer uses it.
        ClearRenderer();
        canvasRenderer.SetMesh(mgd.Mesh);
        canvasRenderer.SetMaterial(material,null);
    }
}
