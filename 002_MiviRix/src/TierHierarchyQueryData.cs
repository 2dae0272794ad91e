/*
 * Wraps a list of T and the caller's delegates for the tier view. The constructor wraps each item
 * with its dependency list, then gives each a tier equal to its recursive dependency count. It
 * seeds visualTier from that tier and collects the distinct tiers in first-seen order, unsorted;
 * TierHierarchy sorts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// concrete implementation for TierHierarhcy. 
/// </summary>
public class TierHierarchyQueryData<T> : ITierHierarchyQueryData where T : class {
    public List<TierHierarchyItemData<T>> allVisualisedItems = new List<TierHierarchyItemData<T>>();
    public Func<T, IEnumerable<T>> getDependenciesFunc;
    public Func<T, string> getNameFunc;
    public Func<T, Color> getUiColorFunc;
    public Action<T> onLeftMouseClicked;
    public Action<T> onRightMouseClicked;
    public List<int> uniqueTiers = new List<int>();

    public List<int> UniqueTiers {
        get { return uniqueTiers; }
        set { uniqueTiers = value; }
    }

    public TierHierarchyQueryData(List<T> allItems, Func<T, IEnumerable<T>> getDependenciesFunc, Func<T, string> getNameFunc,
        Func<T, Color> getUiColorFunc, Action<T> onLeftMouseClicked, Action<T> onRightMouseClicked) {
        this.getUiColorFunc = getUiColorFunc;
        this.onLeftMouseClicked = onLeftMouseClicked;
        this.onRightMouseClicked = onRightMouseClicked;
        this.getNameFunc = getNameFunc;
        this.getDependenciesFunc = getDependenciesFunc;
        
        for (int i = 0; i < allItems.Count; i++) {
            // Dependencies are fetched once here, so later changes to the source are not seen.
            var newItemData = new TierHierarchyItemData<T>(i, allItems[i],getDependenciesFunc(allItems[i]).ToList(),this);
            allVisualisedItems.Add(newItemData);
        }

        //calculate tiers and unique tiers
        for (int index = 0; index < allVisualisedItems.Count; index++) {
            // The tier field is passed by ref, so the recursion accumulates straight into each
            // item.
            CountDependencies(allVisualisedItems, allVisualisedItems[index], ref allVisualisedItems[index].tier);
            allVisualisedItems[index].visualTier = allVisualisedItems[index].tier;
            if (!uniqueTiers.Contains(allVisualisedItems[index].tier)) {
                uniqueTiers.Add(allVisualisedItems[index].tier);
            }
        }
    }

    /// <summary>
    /// recursively go down the name chain and count animation dependencies
    /// </summary>
    private void CountDependencies(List<TierHierarchyItemData<T>> allitems, TierHierarchyItemData<T> currentItem, ref int tier) {
        // Shared dependencies count once per path. Example: if A needs B and C and B needs C, then
        // C = 0, B = 1 and A = 2 + 1 + 0 = 3. The graph must be acyclic, and each dependency must
        // occur exactly once in allitems, or Single throws.
        tier += currentItem.dependencies.Count;
        for (int i = 0; i < currentItem.dependencies.Count; i++) {
            CountDependencies(allitems, allitems.Single(x => x.item == currentItem.dependencies[i]), ref tier);
        }
    }

    public int ItemCount => allVisualisedItems.Count;
    /// <summary>
    /// Builds a new list on each call, holding the same item objects.
    /// </summary>
    public List<TierHierarchyItemData> AllItems => allVisualisedItems.Cast<TierHierarchyItemData>().ToList();
}
