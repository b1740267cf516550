using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Zdk;

/// <summary>
/// The variants of the experiments the player is in. They are fetched once the player has signed
/// in; ExperimentsInitialized is raised when they are known. An experiment the service does not
/// name is at the defaultValue of its ProtoExperiment record, or 0 without one.
/// </summary>
public class ExperimentManager : SVSingletonBehaviour<ExperimentManager>
{
	private static Dictionary<string, int> _variants = new Dictionary<string, int>();

	public static event Action ExperimentsInitialized;

	public static int GetExperimentVariant(string experimentName)
	{
		int variant;
		if (_variants.TryGetValue(experimentName, out variant))
		{
			return variant;
		}
		ProtoExperiment record = SVProtoDatabase.GetDataByTypeAndId<ProtoExperiment>(experimentName);
		return record != null ? record.defaultValue : 0;
	}

	private void Awake()
	{
		_variants = new Dictionary<string, int>();
		SVStartupManager.AddInitializer(typeof(ExperimentManager), StartupInitializer, typeof(SVWellezoAuthInitializer));
	}

	public IEnumerator StartupInitializer()
	{
		_variants = ExperimentService.FetchVariants(SVGameManager.PlayerID);
		Debug.Log("Experiments: " + _variants.Count + " known");
		// A handler that fails is logged; the others and the rest of the start go on.
		if (ExperimentsInitialized != null)
		{
			foreach (Action handler in ExperimentsInitialized.GetInvocationList())
			{
				try
				{
					handler();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		yield break;
	}
}
