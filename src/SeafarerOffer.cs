/*
 * Holds one trade offer and turns it into a string-keyed dictionary and back. Save writes keys
 * such as "quantity" and "cost_per_each" that differ from the field names, and Load reads those
 * same keys, filling defaults for any that are missing. The auto-buy flag is kept as key presence:
 * Save writes "autobuy" only when it is true, and Load sets it from ContainsKey alone, whatever
 * the stored value.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeafarerOffer
{
    public string id = null;
    public string itemId = null;
    public int amount;
    public int price;
    public string costItem = null;
    public string status = null;

    public string seller = null;
    public string buyer = null;
    public int voyage;

    public long createdAt;
    public bool autoBuy = false;
    public int autobuyTime = 0;
    public bool allianceOnly = false;

    public override string ToString()
    {
        // Produces text like "a1 : rope 3 @ 10 (open)".
        return string.Format("{0} : {1} {2} @ {3} ({4})", new object[] { id, itemId, amount, price, status });
    }

    public Dictionary<string, object> Save()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["id"] = id;
        dict["item"] = itemId;
        dict["quantity"] = amount;
        dict["cost_per_each"] = price;
        dict["costItem"] = costItem;
        dict["status"] = status;
        dict["seller"] = seller;
        dict["buyer"] = buyer;
        dict["voyage"] = voyage;
        dict["created_at"] = createdAt;
        dict["autobuy_seconds"] = autobuyTime;

        if (autoBuy)
        {
            dict["autobuy"] = true;
        }

        dict["alliance_only"] = allianceOnly;

        return dict;
    }

    public static SeafarerOffer Load(string id, Dictionary<string, object> dict, Dictionary<string, object> extra)
    {
        SeafarerOffer offer = new SeafarerOffer();

        try
        {
            // When the dictionary has no "id", the id passed in is used.
            offer.id = dict.GetOrDefault("id", id);
            offer.itemId = dict.GetOrDefault<string>("item", null);
            // A missing quantity or price becomes 1, cost item "coin", and seller or buyer "0".
            offer.amount = dict.GetOrDefault("quantity", 1);
            offer.price = dict.GetOrDefault("cost_per_each", 1);
            offer.costItem = dict.GetOrDefault("costItem", "coin");
            offer.status = dict.GetOrDefault<string>("status", null);
            offer.seller = dict.GetOrDefault("seller", "0");
            offer.buyer = dict.GetOrDefault("buyer", "0");
            offer.voyage = dict.GetOrDefault("voyage", 0);
            offer.autoBuy = dict.ContainsKey("autobuy");
            offer.createdAt = dict.GetOrDefault("created_at", 0L);
            offer.autobuyTime = dict.GetOrDefault("autobuy_seconds", 0);
            offer.allianceOnly = dict.GetOrDefault("alliance_only", false);
        }
        catch
        {
            // Any failure while reading gives null, so callers must check the result.
            offer = null;
        }

        return offer;
    }
}
