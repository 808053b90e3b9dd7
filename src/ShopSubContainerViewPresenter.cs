using System.Collections.Generic;
using UI.Presenters;
using UnityEngine;

/// <summary>
/// One row of a shop tab or of the inventory: its item views side by side in a horizontal scroll
/// list, with an arrow at each end.
/// </summary>
public class ShopSubContainerViewPresenter : BaseViewPresenter
{
    private const float ItemWidth = 200f;

    public ButtonViewPresenter ArrowLeftButton;
    public ButtonViewPresenter ArrowRightButton;
    public ScrollListViewPresenter ItemsScrollView;

    private List<ShopItemViewPresenter> _itemsViews = new List<ShopItemViewPresenter>();
    private bool _centered;

    public List<ShopItemViewPresenter> ItemsViews
    {
        get { return _itemsViews; }
    }

    public UIScrollView UIScrollView
    {
        get { return ItemsScrollView.ScrollView; }
    }

    /// <summary>
    /// Shows the item views in the row in place of the ones it had; null leaves the row empty.
    /// Centered lays the row out around its middle instead of from its left end.
    /// </summary>
    public void ShowItems(List<ShopItemViewPresenter> items, bool centered = false)
    {
        for (int i = 0; i < _itemsViews.Count; i++)
        {
            if (_itemsViews[i] != null && (items == null || !items.Contains(_itemsViews[i])))
            {
                ReleaseItem(_itemsViews[i]);
            }
        }
        _itemsViews = items ?? new List<ShopItemViewPresenter>();
        _centered = centered;
        for (int i = 0; i < _itemsViews.Count; i++)
        {
            _itemsViews[i].transform.parent = UIScrollView.transform;
        }
        LayOutItems();
        ResscaleItems();
    }

    /// <summary>
    /// Shows again the item views that were hidden with the row, each prop back at the scale it was
    /// laid out with (a purchase punch cut short by hiding leaves it scaled).
    /// </summary>
    public void ResscaleItems()
    {
        for (int i = 0; i < _itemsViews.Count; i++)
        {
            ShopItemViewPresenter item = _itemsViews[i];
            if (item == null)
            {
                continue;
            }
            if (item.PropDummy != null && item.OriginalScale != Vector3.zero)
            {
                item.PropDummy.transform.localScale = item.OriginalScale;
            }
            if (!item.IsShown)
            {
                item.Show(null);
            }
        }
    }

    public void HideItemsView()
    {
        for (int i = 0; i < _itemsViews.Count; i++)
        {
            if (_itemsViews[i] != null && _itemsViews[i].IsShown)
            {
                _itemsViews[i].Hide(null);
            }
        }
    }

    public void RemoveItem(ShopItemViewPresenter item)
    {
        if (_itemsViews.Remove(item))
        {
            ReleaseItem(item);
            LayOutItems();
        }
    }

    private void ReleaseItem(ShopItemViewPresenter item)
    {
        if (item.IsShown)
        {
            item.Hide(null);
        }
        Destroy(item.gameObject);
    }

    private void LayOutItems()
    {
        float first = _centered ? -(_itemsViews.Count - 1) * ItemWidth / 2f : 0f;
        for (int i = 0; i < _itemsViews.Count; i++)
        {
            _itemsViews[i].transform.localPosition = new Vector3(first + i * ItemWidth, 0f, 0f);
        }
    }
}
