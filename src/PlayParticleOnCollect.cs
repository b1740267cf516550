/*
 * After Delay seconds, spawns the named particle effect when the collected object is this object
 * or a descendant of it. The subscription lasts from Start to OnDestroy, and the coroutine runs on
 * the particle manager, so it outlives this object.
 */
using System.Collections;
using UnityEngine;

public class PlayParticleOnCollect : MonoBehaviour
{
	public float Delay;
	public string ParticleName;
	
	void Start()
	{
		ObjectTapStage.CollectAt += OnCollect;
	}
	
	void OnDestroy()
	{
		ObjectTapStage.CollectAt -= OnCollect;
	}
	
	void OnCollect(GameObject go)
	{
		// Parent and position are captured before the delay, so the effect appears where this
		// object was collected.
		if (IsSubObject(go) && this.transform.parent != null)
		SVSingletonBehaviour<SVParticleEffectManager>.Instance.StartCoroutine(WaitAndPlay(this.transform.parent, this.transform.position));
	}
	
	IEnumerator WaitAndPlay(Transform t, Vector3 pos)
	{
		yield return new WaitForSeconds(Delay);
		
		GameObject prefab = SVSingletonBehaviour<SVParticleEffectManager>.Instance.GetPrefab(ParticleName);
		if (prefab != null)
		{
			GameObject particleEffect = (GameObject) Object.Instantiate(prefab);
			Transform particleTransform = particleEffect.transform;
			particleTransform.parent = t;
			particleTransform.position = pos;
			
			ParticleSystem particleSystem = particleEffect.GetComponents<ParticleSystem>()[0];
			
			float particleEffectFadeDuration = 8f;
			// Lifetime is the system's duration plus 8 seconds of fade, so a 2-second system lives
			// 10 seconds.
			Destroy(particleEffect, particleSystem.duration + particleEffectFadeDuration);
		}
	}
	
	bool IsSubObject(GameObject go)
	{
		for(Transform tr = go.transform;tr != null;tr=tr.parent)
		{
			if (tr == this.gameObject.transform)
				return true;
		}
		return false;
	}
}
