using System;
using UnityEngine;

/// <summary>
/// The placing of what the player buys in the market: OnMarketItemStartPlace tells of an entity
/// (and its item) whose placement begins.
/// </summary>
public static class MarketController
{
	public static Action<GameObject, string> OnMarketItemStartPlace;
}
