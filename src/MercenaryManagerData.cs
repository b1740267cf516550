using UnityEngine;
using System.Collections.Generic;
// Mercenary data
public partial class MercenaryManager
{
    /// <summary>
    /// Contains the necessary data to store and obtain returns from a Mercenary.
    /// Its convenient to store the hero name, as all the data will be contained within 
    /// ProtoMarketableHeroData
    /// </summary>
    public class MercenaryData
    {
        // The consumable item that represents a mercenary
        public string consumableItemName;
        // The name of the hero that represents the hero attached to this
		public string heroName;

        /// <summary>
        /// Unix seconds from the engine's overridable clock; the expiry time is this value plus the
        /// item's durationSeconds.
        /// </summary>
        public long startTimestamp;
        /// <summary>
        /// This is compared against maxUses in HasReachedMaxUses.
        /// </summary>
        public int uses;

        public MercenaryData(string consumableItemName, string heroName)
        {
            this.consumableItemName = consumableItemName;
            this.heroName = heroName;

			// The hire is timestamped at creation, so the duration counts from the moment of
			// purchase.
			this.startTimestamp = SVTime.OverriddenCurrentUnix();
            this.uses = 0;
        }

        public MercenaryData(Dictionary<string, object> restoredData)
        {
            // Fields start from defaults (null and 0); missing keys keep those values.
            this.Unserialize(restoredData);
        }
        
        public void Use()
        {
            this.uses++;
        }

        public Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> toSaveData = new Dictionary<string, object>();
            toSaveData["heroName"] = heroName;
            toSaveData["consumableItemName"] = consumableItemName;
            toSaveData["startTimestamp"] = startTimestamp;
            toSaveData["uses"] = uses;

            return toSaveData;
        }

        public void Unserialize(Dictionary<string, object> membersAndValues)
        {
            // Each missing key keeps the current value, so partial blobs load without errors.
            consumableItemName = membersAndValues.GetOrDefault("consumableItemName", consumableItemName);
            heroName = membersAndValues.GetOrDefault("heroName", heroName);
            startTimestamp = membersAndValues.GetOrDefault("startTimestamp", startTimestamp);
            uses = membersAndValues.GetOrDefault("uses", uses);
        }
    }
}
