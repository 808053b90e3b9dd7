using UI;
using UI.Presenters;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the shop tabs and their shared scroll list, and evens out label font sizes once the labels
/// have been laid out.
/// </summary>
public class ShopContainerViewPresenter : BaseViewPresenter
{
    public List<ShopSubContainerViewPresenter> SubContainers;
    public ScrollListViewPresenter ScrollListView;

    //Description/Name label in Food/Coins/Wardrobe tab
    public UILabel[] labelList;

    /// <summary>
    /// Set on the first Update so the font-size sync runs exactly once.
    /// </summary>
    private bool initialized = false;

    void Update()
    {
        // In initialization we change label font sizes to one same size
        // Labels are not synched on start so we wait for next frame until
        // to do this synching
        if (!initialized)
        {
            initialized = true;
            SetDescriptionLabelFontSize();
            SetPropLabelFontSize();
        }
    }

    //Shop tabs setup
    public void SetButtons(bool active)
    {
        for (int i = 0; i < SubContainers.Count; ++i)
        {
            SubContainers[i].gameObject.SetActive(active);
        }
        // The scroll list is shown whether the tabs are being turned on or off.
        ScrollListView.ShowWithoutTransition();
    }

    public override void HideWithoutTransition()
    {
        base.HideWithoutTransition();
        ScrollListView.HideWithoutTransition();
        for (int i = 0; i < SubContainers.Count; ++i)
        {
            SubContainers[i].HideItemsView();
        }
    }

    /// <summary>
    /// Takes the smallest positive final font size, capped at 40, and applies it to every label.
    /// For example, finals of 36, 0 and 32 give 32 for all three.
    /// </summary>
    public void SetDescriptionLabelFontSize()
    {
        // At start we set font size to be equal to the wardrobe label size
        // That will be the maximum font of all labels in the container
        int finalWardrobeLabelSize = 40;
        for (int i = 0; i < labelList.Length; ++i)
        {
            // finalFontSize is the size after the label has been fitted, so it is only meaningful
            // once layout has run.
            int finalLabelSize = labelList[i].finalFontSize;

            // We do not want to override zero length
            if (finalLabelSize > 0 && finalLabelSize < finalWardrobeLabelSize)
            {
                finalWardrobeLabelSize = finalLabelSize;
            }
        }

        // Sync all labels in container to size to same size
        for (int i = 0; i < labelList.Length; ++i)
        {
            // This overwrites the requested fontSize, so calling it again uses the shrunk sizes as
            // the new starting point.
            labelList[i].fontSize = finalWardrobeLabelSize;
        }
    }

    /// <summary>
    /// Same rule as the description labels, but applied to every child label named exactly
    /// "PropLabel", including inactive ones the search finds.
    /// </summary>
    public void SetPropLabelFontSize()
    {
        // Get prop labels only
        UILabel[] propLabelList = GetComponentsInChildren<UILabel>().Where(p => p.name.Equals("PropLabel")).ToArray();

        // If no label reports a positive size, every prop label is set to 40.
        int finalPropLabelSize = 40;
        for (int i = 0; i < propLabelList.Length; ++i)
        {
            int finalLabelSize = propLabelList[i].finalFontSize;
            
            // We do not want to override zero length
            if (finalLabelSize > 0 && finalLabelSize < finalPropLabelSize)
            {
                finalPropLabelSize = finalLabelSize;
            }
        }

        // Sync all labels in container to size to same size
        for (int i = 0; i < propLabelList.Length; ++i)
        {
            propLabelList[i].fontSize = finalPropLabelSize;
        }
    }
}
