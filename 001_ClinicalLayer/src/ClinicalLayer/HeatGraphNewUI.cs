/*
 * Draws a horizontal heat strip in the UI. CreateGraph rebuilds one Image cell per move frame plus
 * two zero-width markers as children of this object. UpdateHeatMap recolours the cells from a
 * value array, and UpdateMarkers slides the markers. Every part is placed purely by anchors, so
 * the strip stretches with this RectTransform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelriTo;

namespace ClinicalLayer
{
    /// <summary>
    /// A row of cells, one per move frame, coloured from red (0) to green (1), with markers for the
    /// current and the target position.
    /// </summary>
    public class HeatGraphNewUI : MonoBehaviour
    {
        public List<Image> cells = new List<Image>();
        public RectTransform currentMarker;
        public RectTransform targetMarker;

        public void CreateGraph(int cellCount)
        {
            // Clears the old cells and markers first, so calling CreateGraph again leaves no
            // duplicates in cells.
            DestroyGraph();
            for (int i = 0; i < cellCount; i++)
            {
                // Cell i spans anchors i/n to (i+1)/n, so with 4 cells, cell 1 covers 0.25 to 0.5
                // of the width.
                Image cell = NewPart("cell " + i, (float)i / cellCount, (float)(i + 1) / cellCount).gameObject.AddComponent<Image>();
                cells.Add(cell);
            }
            // Markers start as zero-width lines at the left edge; UpdateMarkers moves both anchor
            // edges together, so they stay lines.
            currentMarker = NewPart("current marker", 0, 0);
            targetMarker = NewPart("target marker", 0, 0);
        }

        RectTransform NewPart(string partName, float xMin, float xMax)
        {
            RectTransform part = new GameObject(partName).AddComponent<RectTransform>();
            part.SetParent(transform, false);
            part.anchorMin = new Vector2(xMin, 0);
            part.anchorMax = new Vector2(xMax, 1);
            part.sizeDelta = Vector2.zero;
            part.anchoredPosition = Vector2.zero;
            return part;
        }

        public void UpdateHeatMap(float[] values)
        {
            // Only as many cells as the shorter of cells and values are coloured; the rest keep
            // their colour.
            for (int i = 0; i < cells.Count && i < values.Length; i++)
            {
                // Color.Lerp clamps its factor, so values below 0 show pure red and above 1 pure
                // green.
                cells[i].color = Color.Lerp(Color.red, Color.green, values[i]);
            }
        }

        /// <summary>
        /// Both positions are normalized along the graph.
        /// </summary>
        public void UpdateMarkers(float current, float target)
        {
            currentMarker.anchorMin = new Vector2(current, 0);
            currentMarker.anchorMax = new Vector2(current, 1);
            targetMarker.anchorMin = new Vector2(target, 0);
            targetMarker.anchorMax = new Vector2(target, 1);
        }

        public void DestroyGraph()
        {
            cells.DestroyGameObjectsAndClear();
            if (currentMarker)
            {
                Destroy(currentMarker.gameObject);
            }
            if (targetMarker)
            {
                Destroy(targetMarker.gameObject);
            }
        }
    }
}
