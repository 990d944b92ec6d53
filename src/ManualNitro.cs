/*
 * Runs a hold-to-use boost. UI calls to ManualNitroActivated and ManualNitroDeactivated start or
 * end use. While in use, the Process coroutine drains useTimer every updateInterval and ramps
 * currentAccelerationCoefficient into the vehicle's fakeOvertackingBoostCoeff. EndUsing hands over
 * to Regeneration, which refills the meter, and to CoolDown, which ramps the coefficient back to
 * 1. Coroutines are started and stopped by name, so those strings must match the method names. The
 * meter is shown on an NGUI slider found under "Button Nitro", and each state change is posted
 * through NotificationCenter.
 */
using UnityEngine;
using System.Collections;

public class ManualNitro : MonoBehaviour {
	private UISlider slider;
	public float updateInterval=.25f;
	
	public float accelerationCoefficient=1.02f; // 1.... (max coef)
	public float accelerationChangingTime=1f; // time to reach max coef
	public float useTime=5; // time to use nitro
	public float regenerationSpeed=5; // points per second
	public float timeToActivateDuringHold=5; // after background hold, should be useTimer% more than timeToActivateDuringHold, to activate
	
	public float zoomSpeed=.5f;
	
	bool activated;
	bool isInUse;
	float useTimer;
	SimpleVehicle vehicle;
	float startTime;
	
	float currentAccelerationCoefficient = 1; // dynamic coefficient in time

	Camera cam;
	float zoomVelocity;

	string nitroAbortNotification = "PlayerNitroAborted";
	string nitroStartNotification = "PlayerNitroActivated";
	string NitroDepletedNotification = "PlayerNitroDepleted";
	string BoostAddedNotification = "PlayerBoostAdded";
	string nitroStopNotification = "PlayerNitroDeActivated";
	void Start () {
		cam = Camera.mainCamera;
		vehicle = gameObject.GetComponent<SimpleVehicle>();
		useTimer=useTime;
		GameObject obj = GameObject.Find("Button Nitro");
		if(obj==null) {
			Debug.LogError("ERROR: Can't Find Nitro Slider GO");
			return; 
		}
		slider = obj.GetComponent<UISlider>();
		if(slider==null) {
			Debug.LogError("ERROR: Can't Find Nitro Slider");
			return; 
		}
	}

	public void SetUseTime(float newUseTime) {
		useTime=newUseTime;
		useTimer = useTime;
		UpdateUI();
	}

	public void OnRestart() {
		EndUsing();
		// A restart refills the meter completely, while OnRespawn keeps the current level.
		useTimer = useTime;
		UpdateUI();
	}

	public void CountDownStarted() {
		EndUsing();		
		useTimer = useTime;
		UpdateUI();
	}

	public void OnRespawn() {
		EndUsing();		
		UpdateUI();
	}
	
	bool manualDeActivated;
	void Update () {
		bool fullerate = false;
		// The field of view follows the boost. For example, a coefficient of 1.02 targets 60 +
		// 80*0.02 = 61.6 degrees, approached at zoomSpeed per second.
		cam.fov = Mathf.Lerp (cam.fov, 60f + 80.0f * (vehicle.fakeOvertackingBoostCoeff-1.0f), zoomSpeed * Time.deltaTime);
	}

	public void ManualNitroActivated() {
		if(!activated) {
			// The threshold is timeToActivateDuringHold percent of useTime; with the defaults that
			// is 5% of 5, or 0.25 seconds of stored boost.
			if(useTimer > useTime/100f*timeToActivateDuringHold) {
				StartUsing();
				activated=true;
				manualDeActivated=false;
			} else if(manualDeActivated) {
				manualDeActivated=false;
				NotificationCenter.DefaultCenter.PostNotification(this, nitroAbortNotification);
			}
		}
	}

	
	public void ManualNitroDeactivated() {
		manualDeActivated=true;
		if(activated) {
			activated=false;
			EndUsing();
		}
	}
	
	/// <summary>
	/// Does nothing while the boost is already running or before the vehicle has started.
	/// </summary>
	void StartUsing() {
		if(isInUse) {
			return;
		}
		if(vehicle.isStarted==false) {
			return;
		}
		startTime = Time.time;
		isInUse=true;
		// Stops refill and cool-down so they can't lower the coefficient or top up the meter while
		// it drains.
		StopCoroutine("CoolDown");
		StopCoroutine("Regeneration");
 		StartCoroutine("Process");
		NotificationCenter.DefaultCenter.PostNotification(this, nitroStartNotification);
	}
	
	IEnumerator Process() {
		activated=true;
		while(useTimer>0 && activated) {
			useTimer = useTimer-updateInterval;
			if(Time.time-startTime<=accelerationChangingTime) {
				// Adds updateInterval*accelerationChangingTime per tick, only during the first
				// accelerationChangingTime seconds, capped at accelerationCoefficient. The
				// defaults add 0.25, so the cap of 1.02 is reached on the first tick.
				currentAccelerationCoefficient=currentAccelerationCoefficient+updateInterval*accelerationChangingTime;
				if(currentAccelerationCoefficient>accelerationCoefficient) {
					currentAccelerationCoefficient=accelerationCoefficient;
				}
			}
			UpdateUI();
			UpdateVehicleParams();
			yield return new WaitForSeconds(updateInterval);
		}
		// Reached when the meter runs out; a release stops this coroutine through EndUsing before
		// it gets here.
		NotificationCenter.DefaultCenter.PostNotification(this, NitroDepletedNotification);
		EndUsing();
	}

	IEnumerator CoolDown() {
		while(currentAccelerationCoefficient>1) {
			// Drops at the same per-tick rate the coefficient rose, pushing each step to the
			// vehicle.
			currentAccelerationCoefficient=currentAccelerationCoefficient-updateInterval*accelerationChangingTime;
			if(currentAccelerationCoefficient<1) {
				currentAccelerationCoefficient=1;
			}
			UpdateVehicleParams();
			yield return new WaitForSeconds(updateInterval);
		}
	}

	IEnumerator Regeneration() {
		while(useTimer < useTime) {
			Regenerate(regenerationSpeed*updateInterval);
			// If the button is still held, the boost restarts once the meter passes the threshold,
			// and StartUsing stops this coroutine.
			if(useTimer>useTime/100f*timeToActivateDuringHold && activated) {
				StartUsing();
			}
			yield return new WaitForSeconds(updateInterval);
		}
	}

	public void RegeneratePersents(float persents) {
		// A percentage of the full meter; 20% of 5 gives 1 second, clamped at full.
		float amount = useTime/100*persents;
		Regenerate(amount);
		NotificationCenter.DefaultCenter.PostNotification(this, BoostAddedNotification);
	}

	public void Regenerate(float amount) {
		useTimer+=amount;
		if(useTimer>useTime) {
			useTimer=useTime;
		}
		UpdateUI();
	}
	
	void UpdateUI() {
		if(slider!=null) {
			// The slider shows the fraction left, from 0 to 1.
			slider.sliderValue=useTimer/useTime;
		}
	}
	
	void UpdateVehicleParams() {
		vehicle.fakeOvertackingBoostCoeff=currentAccelerationCoefficient;
	}

	void EndUsing() {
		// Returns at once when not in use, so repeated calls from restart, countdown or respawn
		// have no effect.
		if(isInUse == false) {
			return;
		}
		isInUse=false;
		StopCoroutine("Process");
		StartCoroutine("Regeneration"); // doing it on purpose
		StartCoroutine("CoolDown"); // doing it on purpose
		NotificationCenter.DefaultCenter.PostNotification(this, nitroStopNotification);
	}
}
