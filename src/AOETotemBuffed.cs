/*
 * Marks an object as buffed by a totem: it saves the totem's item ID in the user blob, shows a
 * looping particle effect on the object, and gives the totem's integer parameter to callers that
 * ask with the matching totem type. DoneWithTotem consumes the buff, spawning the totem's loot
 * chest if one is set, then unregisters, destroys the component and saves.
 */
using UnityEngine;
using System.Collections.Generic;

public class AOETotemBuffed : MonoBehaviour, IUserBlobCallbacks2, IDynamicComponent
{
    private const string _particleName = "Particle_ScarecrowBoost_Affected";
    private GameObject _particleEffect;
    
    private string _totemId;
    public string TotemID
    {
        get
        {
            return _totemId;
        }
        set
        {
            _totemId = value;
        }
    }
    
    public void Awake()
    {
        SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
    }
    
    void Start()
    {
        PlayTotemEffect();
    }

    void OnDestroy()
    {
        if (_particleEffect != null)
            Destroy(_particleEffect);
    }

    public Dictionary<string, object> GetBlobDataToSave()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["totem_id"] = _totemId;
        return dict;
    }
    
    public void RestoreFromBlobData(Dictionary<string, object> dict)
    {
        _totemId = dict.GetOrDefault("totem_id", string.Empty);
    }

    void PlayTotemEffect()
    {
        GameObject particlePrefab = SVSingletonBehaviour<SVParticleEffectManager>.Instance.GetPrefab(_particleName);
        if (particlePrefab != null)
        {
            _particleEffect = Instantiate(particlePrefab) as GameObject;
            Transform effectTransform = _particleEffect.transform;
            effectTransform.parent = gameObject.transform;
            effectTransform.position = gameObject.transform.position;
            // Only the first ParticleSystem on the effect's root is set to loop, so the effect
            // lasts until OnDestroy removes it.
            ParticleSystem system = _particleEffect.GetComponents<ParticleSystem>()[0];
            system.loop = true;
        }
    }

    public int GetTotemValue(string totemType)
    {
        ProtoAOETotem data = AOETotem.GetAOETotemData(_totemId);
        // Returns totemIParam only when the requested type matches this totem's type; otherwise 0.
        if (data != null && totemType == data.totemType)
        {
            return data.totemIParam;
        }
        return 0;
    }
    
    public static void DoneWithTotem(GameObject go)
    {
        if (go == null)
            return;
        AOETotemBuffed tb = go.GetComponent<AOETotemBuffed>();
        if (tb != null)
        {
            ProtoAOETotem data = AOETotem.GetAOETotemData(tb.TotemID);
            if (data != null)
            {
                string lootTableId = data.totemLootTableId;
                if (!string.IsNullOrEmpty(lootTableId))
                {
                    SVSingletonBehaviour<LootTableManager>.Instance.SpawnTreasureChestAt(lootTableId, tb.transform.position);
                }
            }
            // Unregistered before destroying so the removed buff is left out of the save that
            // follows.
            SVSingletonBehaviour<SVGameManager>.Instance.UnregisterComponentFromUserBlob(tb);
            Destroy(tb);
            SVGameManager.SaveGameProgress();
        }
    }
}
