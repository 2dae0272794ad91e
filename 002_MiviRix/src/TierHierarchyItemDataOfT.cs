/*
 * Wraps one item of type T for the tier hierarchy view. It stores the item, its index, tier and
 * dependency list, and it resolves name, colour and clicks through the owning
 * TierHierarchyQueryData's funcs and events each time they are read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One item of a TierHierarchyQueryData; its name, colour, dependencies and clicks come from the
/// owner's funcs.
/// </summary>
public class TierHierarchyItemData<T> : TierHierarchyItemData where T : class {
    public int index;
    public int tier;
    public T item;
    public List<T> dependencies;
    TierHierarchyQueryData<T> owner;

    public TierHierarchyItemData(int index, T item, List<T> dependencies, TierHierarchyQueryData<T> owner) {
        this.index = index;
        this.item = item;
        this.dependencies = dependencies;
        this.owner = owner;
    }

    public override int Tier => tier;
    public override string Name => owner.getNameFunc(item);
    public override object Item => item;
    public override Color Color => owner.getUiColorFunc(item);

    /// <summary>
    /// Rebuilt on every read from the owner's visualised items whose item appears in dependencies;
    /// dependencies that are not visualised are left out.
    /// </summary>
    public override List<TierHierarchyItemData> GetDependecies =>
        owner.allVisualisedItems.Where(x => dependencies.Contains(x.item)).Cast<TierHierarchyItemData>().ToList();

    /// <summary>
    /// Does nothing when the owner has no handler set.
    /// </summary>
    public override void MouseLeftClickc() {
        owner.onLeftMouseClicked?.Invoke(item);
    }

    public override void MouseRightClick() {
        owner.onRightMouseClicked?.Invoke(item);
    }
}
