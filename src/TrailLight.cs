/*
 * Shows a flare and a trail while the player's nitro boost is active. Start subscribes to three
 * boost notifications and hides both effects. Activation turns them on and makes Update flicker
 * the flare's scale; deactivation, abort, restart and respawn turn them off. Observers are removed
 * when the application quits or the object is destroyed.
 */
using UnityEngine;

public class TrailLight : MonoBehaviour {
	public Renderer flare;
	private Transform flareTransform;	
	public TrailRenderer trail;


	private bool isActivated	= false;
	private bool isShuttingDown = false;
	
	private Vector3 flareInitialScale = Vector3.one;
	
	void Start () {
		// Each notification name matches a public method of the same name below.
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerNitroActivated");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerNitroDeActivated");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerNitroAborted");
		
		
		flareTransform = flare.gameObject.transform;
		// Records the starting scale so the flicker in Update always scales from it and never
		// compounds.
		flareInitialScale = flareTransform.localScale * 1.0f;
		TrailLightDeactivate();
		
		
	}
		
	void OnApplicationQuit() {
		isShuttingDown = true;
		RemoveNotificationEventObservers();
	}
	
	void OnDestroy () {
        // Installed some safeguards to avoid a state in which this object is
        // destroyed all notification observers are deregistered, but then still some
        // other object sends notifications and an exception would be thrown
        // (this required even though the application quit function should
        // deregister all notifications - I experienced the issue anyway in some cases).
        if (isShuttingDown == false) {
            RemoveNotificationEventObservers();
        }
    }
	
	private void RemoveNotificationEventObservers () {
        // Skips deregistration when the default center tests false.
        if (NotificationCenter.DefaultCenter == false) {
            return;
        }

        NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerNitroActivated");
        NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerNitroDeActivated");
        NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerNitroAborted");
    }
	
	public void PlayerNitroActivated(){
		TrailLightActivate();
	}
	
	public void PlayerNitroDeActivated(){
		TrailLightDeactivate();
	}
	
	public void PlayerNitroAborted(){
		TrailLightDeactivate();
	}
	
	void Update () {
		// Random.value lies between 0 and 1, so the flare is 0.5 to 1 times its initial size; a
		// starting scale of 2 flickers between 1 and 2.
		if(isActivated)
			flareTransform.localScale = flareInitialScale * (0.5f + Random.value * 0.5f);
	}
	
	void TrailLightActivate(){
		isActivated = true;
		
		flare.enabled 	= true;
		trail.enabled 	= true;
	}
	
	void TrailLightDeactivate(){
		isActivated = false;
		
		flare.enabled 	= false;
		trail.enabled 	= false;
	}
	
	public void OnRestart(){
		TrailLightDeactivate();	
	}
	
	public void OnRespawn(){
		TrailLightDeactivate();	
	}
}
