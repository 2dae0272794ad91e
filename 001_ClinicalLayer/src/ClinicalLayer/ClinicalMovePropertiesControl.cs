using UnityEngine;

namespace ClinicalLayer
{
    /// <summary>
    /// The move properties view; its cutting tool marks the part of the move that is used.
    /// </summary>
    public class ClinicalMovePropertiesControl : MonoBehaviour
    {
        public static ClinicalMovePropertiesControl instance;
        public CuttingTool cuttingTool;

        void Awake()
        {
            instance = this;
        }
    }

    /// <summary>
    /// The used range of the move, in frames, and where playback is in the move.
    /// </summary>
    public class CuttingTool : MonoBehaviour
    {
        public float activeStartFrame;
        public float activeEndFrame;
        public float playingPosition;

        public void PlayingTick(float normalizedTime)
        {
            playingPosition = normalizedTime;
        }
    }
}
