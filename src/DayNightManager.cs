using UnityEngine;
using Wellezo.Zdk;
using System.Collections.Generic;

public class DayNightManager : SVSingletonBehaviour<DayNightManager> 
{
	/// <summary>
	/// Day night experiment
	/// </summary>
	public const string EXPERIMENT_NAME = "castlem_daynight_onoff";
	
	public void Start()
	{
		SVEngineNotifications.EntityDidLoad += this.CheckDayNightMeshesForEntity;
		GameSettingsDialog.OnDayNightSettingChanged += this.ChangeOnOff;
	}

	public void OnDestroy()
	{
		SVEngineNotifications.EntityDidLoad -= this.CheckDayNightMeshesForEntity;
		GameSettingsDialog.OnDayNightSettingChanged -= this.ChangeOnOff;
	}

	public void ChangeOnOff(bool enabled)
	{
		// A setting change rechecks every loaded entity; the enabled argument is ignored because
		// the current state is read from the managers.
		SVEntitiesManager.Instance.VisitEntities(CheckDayNightMeshes);
	}
	
	/// <summary>
	/// Shows the night effects of an entity only if the experiment is on and day night particles are enabled
	/// </summary>
	/// <param name='go'>
	/// GameObject of the entity
	/// </param>
	public void CheckDayNightMeshesForEntity(GameObject go)
	{
		GameObject nv = UIHelper.FindInChildren(go,"NightVFX");

		if (nv != null)
		{
			bool isParticleSystemEnabled = SVSingletonBehaviour<SVParticleEffectManager>.Instance.GetDayNightParticleEnabled();			
			bool isDayNightExperimentOn = ExperimentManager.GetExperimentVariant( EXPERIMENT_NAME ) > 0;
			// Both the experiment and the particle setting must be on for the NightVFX child to
			// show.
			nv.SetActive(isDayNightExperimentOn && isParticleSystemEnabled);
		}
	}

	private void CheckDayNightMeshes(string id, HashSet<GameObject> set)
	{
		foreach (var go in set)
		{
			// Destroyed objects can remain in the set as Unity null references.
			if(go == null)
			{
				continue;
			}
			
			CheckDayNightMeshesForEntity(go);
		}
	}	
}
