using UnityEngine;

namespace ClinicalLayer
{
    /// <summary>
    /// contains only the local quaternion rotation of this joint. use joint type enum as the index
    /// </summary>
    [System.Serializable]
    public struct JointFrame
    {
        public Quaternion jointRotLocal;

        public JointFrame(Quaternion locRot)
        {
            jointRotLocal = locRot;
        }
    }
}
