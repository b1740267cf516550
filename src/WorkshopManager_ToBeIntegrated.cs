/*
 * Looks up workshop records from the proto database and starts crafting an item in one.
 * WorkshopManager fills its table in Start, so lookups before then, or after OnDestroy clears it,
 * return null. StartCrafting resolves the workshop and uses the extension methods to check that
 * the item is listed for that workshop's id. It then fetches the item record and hands its costs
 * and times to CraftingManager.StartWork, stopping silently at the first missing piece.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkshopManager : SVSingletonBehaviour<WorkshopManager>
{
	public GameObject CollectParticleEffectPrefab;

	private SODictionary<ProtoWorkshop> _workshopData = null;


	private void Awake()
 	{
	}

	private void Start()
	{
		_workshopData = SVProtoDatabase.GetSODictionaryByType<ProtoWorkshop>(true);
	}

	private void OnDestroy()
	{
		_workshopData = null;
	}

	public ProtoWorkshop GetWorkshop(string workshopName)
	{
		if(_workshopData == null) {
			return null;
		}

		// The exact id is tried first; only on a miss is the name reduced by
		// CraftingManager.GetBaseId and looked up once more.
		if(!_workshopData.ContainsKey(workshopName)) {
			//try again making sure the id is base level
			workshopName = CraftingManager.GetBaseId(workshopName);
			if(!_workshopData.ContainsKey(workshopName)) {
				return null;
			}
		}

		return _workshopData[workshopName];
	}

	public void StartCrafting(string workshopName, string itemName)
	{
		ProtoWorkshop workshop = GetWorkshop(workshopName);
		if(workshop == null) {
			return;
		}

		if(!workshop.MayCraft(itemName)) {
			return;
		}

		ItemManager im = ItemManager.Instance;
		if(im == null) {
			return;
		}
		//The ProtoItem we are going to craft.
		ProtoInventoryItem itemProto = im.GetItem(itemName);
		if(itemProto == null) {
			return;
		}
		//find and return on null records
		CraftingManager craftManager = SVSingletonBehaviour<CraftingManager>.Instance;
		if(craftManager == null) {
			return;
		}

		craftManager.StartWork(workshopName, itemProto.purchaseCosts, itemProto.creationTimeSeconds, itemName, itemProto.creationAccelerationCashCost, null);
	}
}

public static class WorkshopExtensions
{
	/// <summary>
	/// Items whose location or location group matches the workshop id; with no ItemManager the list
	/// is empty, so MayCraft returns false.
	/// </summary>
	public static List<string> crafts(this ProtoWorkshop m)
	{
		ItemManager im = ItemManager.Instance;
		if(im == null) {
			return new List<string>();
		}

		return im.GetItemsByLocationOrLocationGroup(m.id);
	}

	public static bool MayCraft(this ProtoWorkshop m, string itemName)
	{
		return m.crafts().Contains(itemName);
	}
}
