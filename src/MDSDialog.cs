/*
 * Fills a yes/no dialog's item labels from a keyed dictionary and passes the player's choice to a
 * callback before closing the dialog. Setup must run before a button press for that callback to
 * fire.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SVDialog))]
public class MDSDialog : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel DescriptionLabel;
    public SVButtonCallDelegate YesButton;
    public SVButtonCallDelegate NoButton;

    /// <summary>
    /// Each label's name is its lookup key in Setup.
    /// </summary>
    public UILabel[] ItemLabels;
    
    Action<bool> Clicked;

    void Awake()
    {
        YesButton.Clicked += x => OnClicked(true);
        NoButton.Clicked += x => OnClicked(false);
    }


    void OnClicked(bool yes)
    {
        if(Clicked != null)
        {
            Clicked(yes);
        }
        // The dialog closes even when no callback is set.
        SVUIManager.Instance.CloseDialog(this.gameObject, false);
    }

    public void Setup( Dictionary<string,object> items , Action<bool> callback)
    {
        foreach(UILabel label in ItemLabels)
        {
            string key = label.name;
            if (items != null && items.ContainsKey(key))
            {
                label.text = items[key].ToString();
            }
            else
            {
                // A null dictionary or missing key shows "0".
                label.text = "0";
            }
        }

        // This replaces any earlier callback.
        Clicked = callback;
    }

}
