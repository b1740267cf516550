/*
 * Maps an item ID plus an event suffix to a dialog name and a show-once flag, and opens that
 * dialog when the event fires for the item. Placement done and market buy complete are the two
 * events; each has a register method and a handler that builds the same suffixed key. Show-once
 * dialogs are marked as shown per item ID, and those marks are kept in the user blob.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AboutDialogManager : SVSingletonBehaviour<AboutDialogManager>, IUserBlobCallbacks2
{
    private SODictionary<AboutDialogProperties> _registeredAboutDialogs = new SODictionary<AboutDialogProperties>();
    private SODictionary<bool> _shownAboutDialogs = new SODictionary<bool>();

    #region MonoBehaviour Methods
    public void Awake()
    {
        SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
        SVEngineNotifications.PlacementDone += OnPlacementDone;
        SVGameNotifications.MarketBuyComplete += OnMarketBuyComplete;
    }
    
    void OnDestroy()
    {
		SVEngineNotifications.PlacementDone -= OnPlacementDone;
		SVGameNotifications.MarketBuyComplete -= OnMarketBuyComplete;
    }
    #endregion

    #region IUserBlobCallbacks2 implementation
    public Dictionary<string, object> GetBlobDataToSave()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // The dictionary itself is stored; RestoreFromBlobData reads it back as a
        // Dictionary<string, object>.
        dict["shown_about_dialogs"] = _shownAboutDialogs;
        return dict;
    }
    
    public void RestoreFromBlobData(Dictionary<string, object> dict)
    {
        // Any failure while reading is swallowed, keeping the entries restored up to that point.
        try
        {
            object shownDialogs;
            
            if (dict.TryGetValue("shown_about_dialogs", out shownDialogs))
            {
                Dictionary<string, object> shownDialogDict = shownDialogs as Dictionary<string, object>;
                if (shownDialogDict != null)
                {
                    foreach (KeyValuePair<string, object> kvp in shownDialogDict)
                    {
                        _shownAboutDialogs[kvp.Key] = Convert.ToBoolean(kvp.Value);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }
    #endregion
    
    #region Placement Done Region
    public void RegisterForPlacementDone(string item, string dialogName, bool showOnce = false)
    {
        if (string.IsNullOrEmpty(item) || string.IsNullOrEmpty(dialogName))
            return;

        AboutDialogProperties properties = new AboutDialogProperties();
        properties.name = dialogName;
        properties.showOnce = showOnce;

        // Keyed with a suffix so one item can have separate placement and purchase dialogs;
        // registering again replaces the entry.
        _registeredAboutDialogs[item + "_OnPlacementDone"] = properties;
    }

    void OnPlacementDone(GameObject item, bool result)
    {
        // Cancelled or failed placements open nothing.
        if (!result)
            return;
        
        SVDataScript dataScript = item.gameObject.GetComponent <SVDataScript> ();
        if (dataScript == null)
            return;

        string itemProtoId = dataScript.ProtoInstanceName;
        ShowAboutDialog(itemProtoId + "_OnPlacementDone", itemProtoId);
    }
    #endregion

    #region MarketBuyComplete Region
    public void RegisterForMarketBuyComplete (string item, string dialogName, bool showOnce = false)
    {
        if (string.IsNullOrEmpty(item) || string.IsNullOrEmpty(dialogName))
            return;
        
        AboutDialogProperties properties = new AboutDialogProperties();
        properties.name = dialogName;
        properties.showOnce = showOnce;

        _registeredAboutDialogs[item + "_OnMarketBuyComplete"] = properties;
    }

    void OnMarketBuyComplete(string itemId, IProtoMarketItem buyableItem, string category)
    {
        ShowAboutDialog(itemId + "_OnMarketBuyComplete", itemId);
    }
    #endregion
    
    void ShowAboutDialog(string registeredId, string itemId)
    {
        AboutDialogProperties properties;
        if (_registeredAboutDialogs.TryGetValue(registeredId, out properties))
        {
            // The shown mark is keyed by item ID alone, so a show-once dialog shown for one event
            // also blocks a show-once dialog for the item's other event.
            bool hasBeenShown = _shownAboutDialogs.GetOrDefault(itemId, false);

            // Dialogs that are not show-once open every time their event fires.
            if (!properties.showOnce || !hasBeenShown)
            {
                SVUIManager.Instance.OpenDialogByName(properties.name, false);

                if (properties.showOnce)
                {
                    _shownAboutDialogs[itemId] = true;
                    SVGameManager.SaveGameProgress();
                }
            }
        }
    }

    public void Reset()
    {
        // Clears only the shown marks; registrations stay, so show-once dialogs can open again.
        _shownAboutDialogs = new SODictionary<bool>();
        SVGameManager.SaveGameProgress();
    }

    public class AboutDialogProperties
    {
        public bool showOnce = false;
        public string name;
    }
}
