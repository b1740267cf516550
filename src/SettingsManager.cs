using UnityEngine;
using System.Collections.Generic;

public class SettingsManager : MonoBehaviour, IUserBlobCallbacks2 {
    private bool _dayNightSetting;
    // True once the particles show the player's choice: restored, applied, experiment on.
    private bool _dayNightApplied;
    
    public void Awake() {
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

	private void Start () {
		SVParticleEffectManager.OnParticlesLoaded += OnParticlesLoaded;
	}
	
	// see SVGameManager for save order
	// returns membersAndValues
	public Dictionary<string, object> GetBlobDataToSave() {
		SVSoundManager soundManager = SVSoundManager.Instance;
		ZLocManager zLocManager = ZLocManager.Instance;
		SVParticleEffectManager particleEffectManager = SVParticleEffectManager.Instance;
		
		Dictionary<string, object> membersAndValues = new Dictionary<string, object>();

        // Saves what the particle manager reports once it shows the player's choice; else the
        // choice as restored.
        membersAndValues["daynight"] = _dayNightApplied ? particleEffectManager.GetDayNightParticleEnabled() : _dayNightSetting;
		
		return membersAndValues;
	}

	// see SVGameManager for order of restore
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues) {
		SVSoundManager soundManager = SVSoundManager.Instance;
		ZLocManager zLocManager = ZLocManager.Instance;

        _dayNightSetting = WellezoUtil.GetOrDefault(membersAndValues, "daynight", false);
	}

    /// <summary>
    /// Restore only stores the value; it is applied here once particles exist, and only when the
    /// experiment variant is above zero. Unsubscribing makes this run once.
    /// </summary>
    public void OnParticlesLoaded() {
        SVParticleEffectManager.OnParticlesLoaded -= OnParticlesLoaded;
        bool experimentDayNight = ExperimentManager.GetExperimentVariant("castlem_daynight_onoff") > 0;
		SVParticleEffectManager.Instance.SetDayNightParticleEnabled(_dayNightSetting && experimentDayNight);
        _dayNightApplied = experimentDayNight;
    }
}
