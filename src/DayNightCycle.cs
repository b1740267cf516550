using UnityEngine;

public class DayNightCycle : MonoBehaviour {
	GameObject mainCamera;
    public Animation anim;
	public float cycleLengthMultiplier;
	
	public Material NightTimeWindowGlow;
	
	public float startLights;
	public float endLights;
	
	public float timeToLightUp;
	private float timer = 0;
	
	private bool startFadeDone = false;
	private bool endFadeDone = false;
	
	
	private void Start()
	{
	    anim = gameObject.GetComponentInChildren<Animation>();
    }
	
	// Update is called once per frame
	private void Update () {
		
		
		// Automatically attach the day night to the main camera transform for rotation only
		if(!mainCamera && Camera.main && Camera.main.gameObject)
		{
			mainCamera	= Camera.main.gameObject;
			gameObject.transform.position = mainCamera.transform.position;
			gameObject.transform.rotation = mainCamera.transform.rotation;
			gameObject.transform.parent = mainCamera.transform;
		}
		
		
		// Get the current normalized time of the animation
		float currentTime = anim["Cycle_01"].normalizedTime;
		
		
		// Make sure the lights are off to begin with
		if(currentTime < 0.05f)
		{
			NightTimeWindowGlow.SetColor("_TintColor", new Color(1.0f, 1.0f, 1.0f, 0.0f));
			anim["Cycle_01"].speed =  cycleLengthMultiplier;
		}
		
		// Start to light up the lights
		if(currentTime >= startLights && currentTime <= endLights)
		{
			if(!startFadeDone)
			{
				// The shared timer is reset after each fade, so the fade-in and fade-out never
				// overlap.
				if(timer <= timeToLightUp)
				{
					NightTimeWindowGlow.SetColor("_TintColor", new Color(1.0f, 1.0f, 1.0f, timer/timeToLightUp));
					timer += Time.deltaTime;
				}
				else
				{
					startFadeDone = true;
					timer = 0;
				}
			}
        }
		
		// Start to fade out the lights
		if(currentTime >= endLights)
		{
			if(!endFadeDone)
			{
				if(timer <= timeToLightUp)
				{
					NightTimeWindowGlow.SetColor("_TintColor", new Color(1.0f, 1.0f, 1.0f, 1.0f - timer/timeToLightUp));
					timer += Time.deltaTime;
				}
				else
				{
					endFadeDone = true;
					timer = 0;
				}
			}
        }
		
		
		// Reset the time and allow the lights to fade in the next night again
		if(currentTime >= 1.0f)
		{
			anim["Cycle_01"].normalizedTime = currentTime - 1.0f;
			endFadeDone = false;
			startFadeDone = false;
		}
        
		
	}
}
