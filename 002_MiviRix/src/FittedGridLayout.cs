/*
 * Arranges RectTransforms into a grid purely through anchors, so each cell is a fraction of the
 * parent, with sizeDelta and anchoredPosition zeroed. FetchChilds collects the direct children
 * into fitted, and Layout derives a near-square grid from their count, while an overload takes an
 * explicit jagged array of rows. Height turns a row index into a vertical anchor, measured from
 * the bottom or, with goTopToDown, from the top.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using VelriTo;
public class FittedGridLayout : MonoBehaviour
{
    [NonNullField] public RectTransform rectTransform;
    public List<RectTransform> fitted = new List<RectTransform>();

    public bool doOnUpdate;
    [NonEditableField(typeof(float))] public float oneCellWidth;
    [NonEditableField(typeof(float))] public float oneCellHeigth;
    [NonEditableField(typeof(int))] public int rows;
    [NonEditableField(typeof(int))] public int rowSize;
    [Header("warning: causes funny things")] public bool goTopToDown;
    // Use this for initialization
    void Reset()
    {
        FetchChilds();
    }
    [InspectorButton]
    public void FetchChilds()
    {
        rectTransform = GetComponent<RectTransform>();
        fitted.Clear();
        GetComponentsInChildren(fitted);
        // GetComponentsInChildren also returns this object's own RectTransform and deeper
        // descendants; keeping those whose parent is rectTransform leaves only direct children.
        fitted.RemoveAll(x => x.parent != rectTransform);
    }

    void Update()
    {
        if (doOnUpdate)
        {
            Layout();
        }
    }
    [InspectorButton]
    public void Layout()
    {
        // Both sides start at ceil(sqrt(count)): 5 items give 3 and 3, so cell width and height
        // are each 1/3, fixed before the row check below.
        rows = Mathf.CeilToInt(Mathf.Sqrt(fitted.Count));
        rowSize = Mathf.CeilToInt(Mathf.Sqrt(fitted.Count));
        oneCellWidth = 1f / (rows);
        oneCellHeigth = 1f / rowSize;
        int itemIndex = 0;
        int rowsTimesRowSize = rows * rowSize;
        // With side k there are at most 2k-2 empty cells, so one dropped row is enough. 5 items
        // leave 4 of 9 empty, 4 >= 3, so rows becomes 2 and items fill two rows of 1/3 height. An
        // empty list gives 0 rows and sets nothing.
        if (rowsTimesRowSize > fitted.Count)//no need check same second time...
        {
            int diff = rowsTimesRowSize - fitted.Count;
            if (diff >= rowSize)
            {
                rows -= 1;
            }
        }
        // Reorders fitted in place so that filling row by row puts consecutive original items down
        // a column.
        if (goTopToDown) { Top2DownSortie(fitted, rows); }
        for (int row = 0; row < rows; row++)
        {

            for (int column = 0; column < rowSize; column++)
            {
                if (itemIndex == fitted.Count) break;
                fitted[itemIndex].anchorMin = new Vector2((oneCellWidth) * column, Height(row));
                fitted[itemIndex].anchorMax = new Vector2((oneCellWidth) * (column + 1), Height(row + 1));
                // Height counts down from 1 here, so the computed min lies above max; the swap
                // keeps anchorMin below anchorMax.
                if (goTopToDown)
                {
                    float min = fitted[itemIndex].anchorMin.y;
                    fitted[itemIndex].anchorMin = new Vector2(fitted[itemIndex].anchorMin.x, fitted[itemIndex].anchorMax.y);
                    fitted[itemIndex].anchorMax = new Vector2(fitted[itemIndex].anchorMax.x, min);
                }
                fitted[itemIndex].sizeDelta = Vector2.zero;
                fitted[itemIndex].anchoredPosition = Vector2.zero;
                itemIndex++;
            }
        }
    }
    /// <summary>
    /// Height comes from the row count and width from the first row's length, so a row longer than
    /// the first gets anchors beyond 1; an empty outer array fails at index 0.
    /// </summary>
    public void Layout(RectTransform[][] rectTransforms)
    {
        oneCellHeigth = 1f / rectTransforms.Length;
        oneCellWidth = 1f / rectTransforms[0].Length;

        for (int heightIterator = 0; heightIterator < rectTransforms.Length; heightIterator++)
        {
            for (int widthIterator = 0; widthIterator < rectTransforms[heightIterator].Length; widthIterator++)
            {
                try
                {
                    rectTransforms[heightIterator][widthIterator].anchorMin = new Vector2((oneCellWidth) * widthIterator, Height(heightIterator));
                }
                catch (Exception e)
                {
                    throw e;
                }

                rectTransforms[heightIterator][widthIterator].anchorMax = new Vector2((oneCellWidth) * (widthIterator + 1), Height(heightIterator + 1));
                if (goTopToDown)
                {
                    float min = rectTransforms[heightIterator][widthIterator].anchorMin.y;
                    rectTransforms[heightIterator][widthIterator].anchorMin = new Vector2(rectTransforms[heightIterator][widthIterator].anchorMin.x, rectTransforms[heightIterator][widthIterator].anchorMax.y);
                    rectTransforms[heightIterator][widthIterator].anchorMax = new Vector2(rectTransforms[heightIterator][widthIterator].anchorMax.x, min);
                }
                rectTransforms[heightIterator][widthIterator].sizeDelta = Vector2.zero;
                rectTransforms[heightIterator][widthIterator].anchoredPosition = Vector2.zero;
            }
        }
    }
    /// <summary>
    /// Interleaves with stride rowSize: [a,b,c,d,e] with 2 becomes [a,c,e,b,d].
    /// </summary>
    public static void Top2DownSortie<T>(List<T> sortedList, int rowSize)
    {
        List<T> list = sortedList.ToList();
        sortedList.Clear();
        for (int i = 0; i < rowSize; i++)
        {
            for (int index = i; index < list.Count; index += rowSize)
            {
                sortedList.Add(list[index]);
            }
        }
    }
    float Height(int i)
    {
        if (!goTopToDown) { return oneCellHeigth * i; }
        else
        {
            return 1 - oneCellHeigth * i;
        }
    }
}
