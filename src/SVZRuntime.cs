using System;
using System.Collections.Generic;
using Wellezo.Core.Zrt;

/// <summary>
/// The runtime settings that the game's server hands out (ZRT). Values holds the latest;
/// OnZRuntimeChanged gets the new and the old values each time they are fetched.
/// </summary>
public class SVZRuntime : SVSingletonBehaviour<SVZRuntime>
{
	public static Dictionary<string, object> Values { get; private set; } = new Dictionary<string, object>();

	public static event Action<Dictionary<string, object>, Dictionary<string, object>> OnZRuntimeChanged;

	private void Start()
	{
		Dictionary<string, object> oldValues = Values;
		Values = ZrtService.FetchValues();
		if (OnZRuntimeChanged != null)
		{
			OnZRuntimeChanged(Values, oldValues);
		}
	}
}
