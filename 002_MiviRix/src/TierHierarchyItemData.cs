/*
 * Base for one node of the tier view: subclasses supply tier, name, dependencies, wrapped item,
 * colour and click handling, while TierHierarchy writes the cell fields and visualTier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class TierHierarchyItemData {
    public RectTransform cell;
    public int cellX;
    public int cellY;
    public int visualTier;

    public abstract int Tier { get; }
    public abstract string Name { get; }
    public abstract List<TierHierarchyItemData> GetDependecies { get; }
    public abstract object Item { get; }

    public abstract Color Color { get; }

    public abstract void MouseLeftClickc();
    public abstract void MouseRightClick();
}
