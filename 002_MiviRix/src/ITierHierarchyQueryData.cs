using System.Collections.Generic;

/// <summary>
/// What TierHierarchy reads to lay items out by tier.
/// </summary>
public interface ITierHierarchyQueryData {
    List<int> UniqueTiers { get; set; }
    List<TierHierarchyItemData> AllItems { get; }
    int ItemCount { get; }
}
