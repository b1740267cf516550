using System;
using UnityEngine;

/// <summary>
/// A stage in which a tap collects what the entity has made (its record's harvest; a mill's more
/// while a totem buffs it, which the collection ends); CollectAt tells of each collection.
/// </summary>
public class ObjectTapStage : ObjectStage
{
	public static event Action<GameObject> CollectAt;

	public override void Begin(long startTime)
	{
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (!IsCurrent || !(gesture is SVTapEvent))
		{
			return false;
		}
		ProtoHarvestable data = SVProtoDatabase.GetDataByTypeAndId<ProtoHarvestable>(ItemId);
		ProtoMill mill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(ItemId);
		AOETotemBuffed buff = GetComponent<AOETotemBuffed>();
		if (data != null)
		{
			GameInventoryManager.Instance.Add(GameInventoryManager.Currency, data.harvestItem, data.harvestAmount, "harvest/" + ItemId);
		}
		else if (mill != null && !string.IsNullOrEmpty(mill.harvestItem))
		{
			int amount = mill.harvestAmount + (buff == null ? 0 : buff.GetTotemValue("MillQuantityEnhancer"));
			GameInventoryManager.Instance.Add(GameInventoryManager.Currency, mill.harvestItem, amount, "harvest/" + ItemId);
		}
		AOETotemBuffed.DoneWithTotem(gameObject);
		if (CollectAt != null)
		{
			CollectAt(gameObject);
		}
		Complete();
		return true;
	}
}
