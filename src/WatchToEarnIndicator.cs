/*
 * Shows or hides a visual effect while a rewarded ad is available in the MAGNUS_HOUSE zone,
 * polling the manager singleton on a fixed interval.
 */
using UnityEngine;
using System.Collections;

public class WatchToEarnIndicator : MonoBehaviour
{
	private static readonly ZLogger.Logger log = new ZLogger.Logger(typeof(WatchToEarnIndicator));

	public GameObject VisionEffects;
	public int SecondsBetweenChecks = 5;

	void Start()
	{
		StartCoroutine(PeriodicCheck());
	}

	private IEnumerator PeriodicCheck()
	{
		while (true)
		{
			if (VisionEffects != null)
			{
				VisionEffects.SetActive(Wellezo.Core.Util.SVSingletonBehaviour<WatchToEarnManager>.Instance.IsAdAvailable(WatchToEarnManager.Zone.MAGNUS_HOUSE));
			}
			// The loop ends only when Unity stops the coroutine, so availability is re-read every
			// SecondsBetweenChecks seconds.
			yield return new WaitForSeconds(SecondsBetweenChecks);
		}
	}
}
