using UnityEngine;

namespace ClinicalLayer
{
    /// <summary>
    /// Shows and hides the model by turning its renderers on and off.
    /// </summary>
    public class VisibilityController : MonoBehaviour
    {
        public bool visible = true;

        public void Appear()
        {
            SetVisible(true);
        }

        public void Disappear()
        {
            SetVisible(false);
        }

        void SetVisible(bool value)
        {
            visible = value;
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = value;
            }
        }
    }
}
