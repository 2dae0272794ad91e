/*
 * Lays out hierarchy items as a grid of UI cells and joins each item to its dependencies with line
 * graphics. Visualise wraps the layout in an enumerator that is normally drained at once; with
 * editorDebugStepping, each yield becomes one DebugStep press, with logs explaining every
 * decision. The layout first raises visualTier values so that no item sits below the tier just
 * under its lowest depender. Each sorted unique tier then gets a band and each item a column, and
 * cell, cellX and cellY are written back onto the item data for the line pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriTo;

public class TierHierarchy : MonoBehaviour {
    public Vector2 padding = Vector2.one * 0.1f;
    [ForceProperGoName] public TierHierarchyItem itemTemplate;
    [ForceProperGoName] public CanvasLineDrawer lineTemplate;
    public ITierHierarchyQueryData data;
    public List<TierHierarchyItem> instantiatedNodes;
    public List<CanvasLineDrawer> lineCloneList;
    public bool editorDebugStepping;
    [NonEditableField(typeof(int))] public int currentStep;
    public IEnumerator currentVisualising;

    public struct CellIndex {
        public int x;
        public int y;

        public CellIndex(int x, int y) {
            this.x = x;
            this.y = y;
        }
    }

    void Start() {
        // The &= clears stepping outside the editor, so built players always lay out in one go.
        editorDebugStepping &= Application.isEditor;
    }

    /// <summary>
    /// Resets stepping progress and destroys the cloned nodes and lines held in the two lists.
    /// </summary>
    [InspectorButton]
    void ClearAll() {
        currentStep = 0;
        currentVisualising = null;
        RandomUtils.DestroyGameObjectsAndClear(instantiatedNodes);
        RandomUtils.DestroyGameObjectsAndClear(lineCloneList);
    }

    /// <summary>
    /// Without stepping, the while drains the enumerator inside this call, so the yields only serve
    /// as step points for DebugStep.
    /// </summary>
    public void Visualise(ITierHierarchyQueryData data) {
        this.data = data;
        currentVisualising = Visualising(data);
        if (!editorDebugStepping) {
            while (currentVisualising.MoveNext()) ;
        }
    }

    [InspectorButton]
    void DebugStep() {
        // Advances to the next yield of the layout started by Visualise; currentStep just counts
        // presses.
        currentVisualising.MoveNext();
        currentStep++;
    }

    IEnumerator Visualising(ITierHierarchyQueryData queryData) {
        if (editorDebugStepping) {
            Debug.Log("start");
        }

        RandomUtils.DestroyGameObjectsAndClear(instantiatedNodes);
        RandomUtils.DestroyGameObjectsAndClear(lineCloneList);


        // Each unique tier gets an equal band height as a fraction of the parent: 4 tiers give
        // bands 0.25 high. A tier left empty after promotion still keeps its band.
        float cellHeight = 1.0f / queryData.UniqueTiers.Count;


        List<TierHierarchyItemData> allItems = queryData.AllItems;
        List<List<TierHierarchyItemData>> tierGroups = new List<List<TierHierarchyItemData>>();

        // Ascending order lets IndexOf(tier) - 1 name the next lower tier and puts the smallest
        // tier in band 0 at the bottom.
        queryData.UniqueTiers = queryData.UniqueTiers.OrderBy(x => x).ToList();
        yield return null;

        //adjust tiers so that items that has animation that connects to item that is 2 or more tiers above, get promoted 
        {
            if (editorDebugStepping) {
                Debug.Log(" items that ara dependended by items  2 levels or more above get promoted");
            }

            // Each pass promotes at most one item, then the break restarts the scan from the first
            // item. Passes repeat until one changes nothing, and more than 1000 passes throw.
            int loops = 0;
            bool keepMoving = true;
            while (keepMoving) {
                loops++;
                if (editorDebugStepping) {
                    Debug.Log("loop cycle" + loops);
                }

                yield return null;
                if (loops > 1000) {
                    throw new Exception("infinite while detected");
                }

                keepMoving = false;
                for (int i = 0; i < allItems.Count; i++) {
                    int index = i;
                    bool ItemDependesOnThisAnimation(TierHierarchyItemData x) {
                        // Item is typed object, so this compares references: x depends on the
                        // current item when one of x's dependencies wraps the same object.
                        return x.GetDependecies.SingleOrDefault((y) => allItems[index].Item == y.Item) != null;
                    }

                    // Among the items that depend on the current one, the one with the lowest
                    // visualTier sets the ceiling.
                    TierHierarchyItemData dependerItem =
                        allItems.Where(ItemDependesOnThisAnimation).OrderBy((x) => x.visualTier)
                            .FirstOrDefault(); //might return null
                    if (editorDebugStepping) {
                        if (dependerItem == null) {
                            Debug.Log(allItems[index].Name + " is not prequisity to anything");
                        } else {
                            Debug.Log(allItems[index].Name + " is needed by " + dependerItem.Name);

                            Debug.Log(dependerItem.Name + " visual tier is " + dependerItem.visualTier);
                            Debug.Log(allItems[index].Name + " is visual tier is " + allItems[index].visualTier);
                        }
                    }

                    // the dependerItems are in fact first in dependency chain
                    if (dependerItem != null) {
                        // the coded one tier below depender item
                        int tierBelow = queryData.UniqueTiers.IndexOf(dependerItem.visualTier) - 1;
                        if (editorDebugStepping) {
                            Debug.Log("tier below " + dependerItem.Name + " is " + queryData.UniqueTiers[tierBelow]);
                        }

                        // is the current items coded tier  below tierBelow? then raise it: 
                        if (allItems[index].visualTier < queryData.UniqueTiers[tierBelow]) {
                            if (editorDebugStepping) {
                                Debug.Log("setting visual tier of " + allItems[index].Name + " from " +
                                          allItems[index].visualTier + " to " + queryData.UniqueTiers[tierBelow]);
                            }

                            allItems[index].visualTier = queryData.UniqueTiers[tierBelow];
                            if (editorDebugStepping) {
                                Debug.Log("<color = green>promoted</color>");
                            }

                            keepMoving = true;
                            break;
                        } else {
                            if (editorDebugStepping) {
                                Debug.Log("<color = green>did nothing</color>");
                            }
                        }
                    }
                }
            }
        }
        yield return null;

        for (int i = 0; i < queryData.UniqueTiers.Count; i++) {
            // With TierHierarchyQueryData, AllItems returns a fresh list of the same objects, so
            // promotions made through allItems are seen here. Within a tier, items keep their
            // AllItems order.
            tierGroups.Add(queryData.AllItems.Where(x => x.visualTier == queryData.UniqueTiers[i]).ToList());
        }

        int maxXCount = 0;

        Dictionary<TierHierarchyItemData, RectTransform> dict = new();
        // position all node graphics
        for (int tierIndex = 0; tierIndex < tierGroups.Count; tierIndex++) {
            int itemIndex = 0;

            // The template is active only while its clones are made, and is hidden again after
            // each tier.
            itemTemplate.gameObject.SetActive(true);
            foreach (var item in tierGroups[tierIndex]) {
                TierHierarchyItem curInst =
                    RandomUtils.DoTheStandardCloningThing(itemTemplate, instantiatedNodes, transform);
                curInst.Refresh(item);
                RectTransform rt = curInst.rectTrasform;


                item.cell = rt;
                // cellX holds the tier index and cellY the position within the tier. Only vertical
                // anchors are set here; x anchors wait for the widest tier, which is known after
                // this loop.
                item.cellX = tierIndex;
                item.cellY = itemIndex;
                rt.anchorMin = new Vector2(0, cellHeight * tierIndex);
                rt.anchorMax = new Vector2(0, cellHeight * (tierIndex + 1));

                rt.name = item.Name;
                dict.Add(item, rt);

                itemIndex++;
            }

            itemTemplate.gameObject.SetActive(false);
            if (itemIndex > maxXCount) {
                maxXCount = itemIndex;
            }
        }

        // Columns share the width of the widest tier. With 4 items at most, cellWidth is 0.25 and
        // the item at ix 1 spans 0.25 to 0.5; shorter tiers leave their right side empty.
        float cellWidth = 1.0f / maxXCount;
        for (int iy = 0; iy < tierGroups.Count; iy++) {
            for (int ix = 0; ix < tierGroups[iy].Count; ix++) {
                //position grid cell graphic
                var rt = dict[tierGroups[iy][ix]];
                rt.anchorMin = new Vector2(cellWidth * ix, rt.anchorMin.y);
                rt.anchorMax = new Vector2(cellWidth * (ix + 1), rt.anchorMax.y);
                // Zero size and offset make the rect fill exactly its anchor box.
                rt.sizeDelta = Vector2.zero;
                rt.anchoredPosition = Vector2.zero;
            }
        }

        // make line graphics
        lineTemplate.gameObject.SetActive(true);
        // This pass reads each dependency's cell set above, so every dependency must be one of the
        // laid-out items.
        for (int nodeIndex = 0; nodeIndex < instantiatedNodes.Count; nodeIndex++) {
            List<TierHierarchyItemData> childrenList = instantiatedNodes[nodeIndex].data.GetDependecies;
            for (int childIndex = 0; childIndex < childrenList.Count; childIndex++) {
                RectTransform rt = MakeLineBetweenToCells(instantiatedNodes[nodeIndex].data.cell, childrenList[childIndex].cell,
                    lineTemplate, lineCloneList);

                rt.gameObject.name = "line: " + instantiatedNodes[nodeIndex].data.Name + " -> " + childrenList[childIndex].Name;
                // Moving lines to the front of the sibling order draws them behind the nodes,
                // since later UI siblings render on top; the templates are then moved before
                // everything.
                rt.SetAsFirstSibling();
            }
        }

        lineTemplate.gameObject.SetActive(false);
        itemTemplate.transform.SetAsFirstSibling();
        lineTemplate.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// The line rect runs from a's anchor centre (anchorMin) to b's anchor centre (anchorMax) with
    /// zero size, so its corners sit on the two cell centres. Clones are parented beside the
    /// template.
    /// </summary>
    public static RectTransform MakeLineBetweenToCells(RectTransform a, RectTransform b, CanvasLineDrawer lineTemplate,
        List<CanvasLineDrawer> linesList) {
        CanvasLineDrawer curInst =
            RandomUtils.DoTheStandardCloningThing(lineTemplate, linesList, lineTemplate.transform.parent);
        RectTransform lineRect = curInst.GetComponent<RectTransform>();
        //place line to go mid line to mid line.
        lineRect.anchorMax = AnchorMid(b);
        lineRect.anchorMin = AnchorMid(a);
        lineRect.sizeDelta = Vector2.zero;
        lineRect.anchoredPosition = Vector2.zero;
        curInst.onUpdate = true;
        return lineRect;
    }

    /// <summary>
    /// Gives the centre of the anchor box in parent-normalised units: anchors (0, 0.5) and (0.25,
    /// 0.75) give (0.125, 0.625).
    /// </summary>
    private static Vector2 AnchorMid(RectTransform rect) {
        return (rect.anchorMin + rect.anchorMax) * 0.5f;
    }
}
