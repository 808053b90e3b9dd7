using UI.Presenters;
using UnityEngine;

/// <summary>
/// A list inside an NGUI scroll view: the views it lists are children of ScrollView, side by side.
/// </summary>
public class ScrollListViewPresenter : BaseViewPresenter
{
    private const float NearDistance = 10f;

    public UIScrollView ScrollView;

    /// <summary>
    /// Whether the list is scrolled to its left end (left) or has its last view at the left edge
    /// (right), so there is nothing more to scroll to on that side.
    /// </summary>
    public bool isNearToMaxHorizontalScroll(bool left)
    {
        // The scroll view moves its own object, so its position is the negated scroll offset.
        float scrolled = -ScrollView.transform.localPosition.x;
        float end = 0f;
        foreach (Transform child in ScrollView.transform)
        {
            if (child.gameObject.activeSelf)
            {
                end = Mathf.Max(end, child.localPosition.x);
            }
        }
        return left ? scrolled <= NearDistance : scrolled >= end - NearDistance;
    }
}
