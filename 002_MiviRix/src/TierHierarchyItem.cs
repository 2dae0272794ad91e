using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cell TierHierarchy clones for each item: shows the item's name and colour.
/// </summary>
public class TierHierarchyItem : MonoBehaviour {
    public Text text;
    public Image image;
    public TierHierarchyItemData data;

    public RectTransform rectTrasform => GetComponent<RectTransform>();

    public void Refresh(TierHierarchyItemData data) {
        this.data = data;
        text.text = data.Name;
        image.color = data.Color;
    }
}
