using System;
using UnityEngine;

/// <summary>
/// A stage in which a tap collects what the entity has made (its record's harvest, more while a
/// totem buffs it, which the collection ends); CollectAt tells of each collection.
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
		AOETotemBuffed buff = GetComponent<AOETotemBuffed>();
		if (data != null)
		{
			int amount = data.harvestAmount + (buff == null ? 0 : buff.GetTotemValue("MillQuantityEnhancer"));
			GameInventoryManager.Instance.Add(GameInventoryManager.Currency, data.harvestItem, amount, "harvest/" + ItemId);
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
