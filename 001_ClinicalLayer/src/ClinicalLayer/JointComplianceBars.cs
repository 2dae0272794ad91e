using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Windows.Kinect;

namespace ClinicalLayer
{
    /// <summary>
    /// One bar per joint, as high as its compliance and coloured by it; ignored joints and the root
    /// have none.
    /// </summary>
    public class JointComplianceBars : MonoBehaviour
    {
        public List<Image> bars = new List<Image>();

        public void DisplayJointCompliance(float[] compliance)
        {
            while (bars.Count < compliance.Length)
            {
                RectTransform bar = new GameObject(((JointType)bars.Count).ToString()).AddComponent<RectTransform>();
                bar.SetParent(transform, false);
                bar.sizeDelta = Vector2.zero;
                bar.anchoredPosition = Vector2.zero;
                bars.Add(bar.gameObject.AddComponent<Image>());
            }
            for (int i = 0; i < compliance.Length; i++)
            {
                // No bone ends at SpineBase, the root, so it is never scored and gets no bar.
                bars[i].gameObject.SetActive(i != (int)JointType.SpineBase && compliance[i] != -501);
                RectTransform bar = (RectTransform)bars[i].transform;
                bar.anchorMin = new Vector2((float)i / compliance.Length, 0);
                bar.anchorMax = new Vector2((float)(i + 1) / compliance.Length, Mathf.Clamp01(compliance[i]));
                bars[i].color = JointHighlightMeshManager.ComplianceColor(compliance[i]);
            }
        }
    }
}
