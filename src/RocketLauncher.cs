/*
 * Launches pooled missiles from a car. Start finds the car's CarCollidersSet two levels up and
 * records its ID and its parent's ID, and every spawned MissileWarhead receives them.
 * CountDownFinished enables firing, and Update fires when isShooting is set and reloadTimer has
 * run out, using one round per missile. The ammo type chooses the pool name, and picking up a
 * different type replaces the loaded missiles. SpawnRocket launches a homing missile from
 * targetGO's parent and points it along the track.
 */
using UnityEngine;

public class RocketLauncher : MonoBehaviour {
	
	public Transform firehole;
	
	public AudioSource shootAudioSource;
	public AudioClip shootSound;
	
	public bool isManualShooting = false;
	[HideInInspector]
	public bool isShooting;
	
	private bool isAvailable = false;
	
	public int ammo;
	public AmmoType ammoType;
	
	public UILabel ammoLabel;
	public bool showAmmo = false;
	
	public GameObject targetGO;
	
	
	/// <summary>
	/// Minimum seconds between shots; reloadTimer is set back to this after each shot.
	/// </summary>
	public float reloadTime = 0.25f;
	public float shootVolume = 0.6f;

	public int maxAmmo = 50;
	
	private string rocketPrefabName;
	
	
	private int parentID = -1;
	private int ownerCarTransformID = -1;
	
	public bool singleShot = true;
	
	
	private string ammoAddedNotification = "PlayerAmmoAdded";
	
	private string emptyClipNotification = "EmptyClip";
	
	
	private float reloadTimer = 0.1f;
	
	
	private bool fireStopped = false;
	
	private Vector3 hitPoint = Vector3.zero;
	
	public LayerMask hitCollisionMask;
	
	void Start () {
		isAvailable = false;
		
		shootAudioSource.minDistance = 5;
		shootAudioSource.volume = shootVolume;
		
		isShooting = false;
		
		
		if (showAmmo) {
			UpdateAmmoLabel();
		}		
		
		fireStopped = false;
		
		isShooting = false;
		
		Transform carCollidersGO = transform.parent.parent.Find("CarCollidersSet");
		if (carCollidersGO) {
			parentID = carCollidersGO.gameObject.GetInstanceID();
			ownerCarTransformID = carCollidersGO.parent.GetInstanceID();
		} else {
			Debug.LogError("Can't find GO named CarColliderSet in parent object");
		}
	}
	
	// check methods responsible for initialization, restarting and respawn of shooting part
	
	public void OnRespawn() {
		
	}
	
	public void OnRestart() {
		isAvailable = false;
		
		Reload();
	}
	
	public void CountDownFinished() {
		isAvailable = true;
	}
	
	// check method responsible for finish of a race, player shouldn't be able to shoot when new race is starting
	public void OnFinish() {
		
		isAvailable = false;
		
	}
	
	public void Reload() {
		ammo = maxAmmo;
		
		// Clearing reloadTimer lets the first shot after a reload fire on the next Update.
		reloadTimer = 0.0f;
		
		if (showAmmo) {
			UpdateAmmoLabel();
		}
		
	}
	
	public void AddAmmo(AmmoClip ammoClip) {
		// The same type adds to the ammo, capped at maxAmmo. A different type swaps the type and
		// takes the clip's amount as it is, without the cap.
		if (ammoClip.ammoType == ammoType) {
			Debug.Log("Frozen missile case");
			ammo += ammoClip.amount;
			
			if (ammo > maxAmmo) {
				ammo = maxAmmo;
			}
		} else {
			Debug.Log("rocket missile case");
			ammoType = ammoClip.ammoType;
			ammo = ammoClip.amount;
		}
		
		if (showAmmo) {
			UpdateAmmoLabel();
		}
	

		if (showAmmo) {
			NotificationCenter.DefaultCenter.PostNotification(this, ammoAddedNotification);
		}
		
	}
	
	private void UpdateAmmoLabel() {
			if (ammoLabel == null) {
				return;
			}
		
			ammoLabel.text = ammo.ToString();
			
	}
	
	// set isShooting to true
	public void FireStart() {
		
		if (ammo <= 0.0f) {
			if (fireStopped) {
				if (showAmmo) {
					NotificationCenter.DefaultCenter.PostNotification(this, emptyClipNotification);
				}
				
				fireStopped = false;
			}
			return;
		}
		
		if (!isAvailable) {
			return;
		}
		
		if (isShooting) {
			return;
		}
		
		isShooting = true;
	}
	
	// set isShooting to false
	public void FireStop() {
		
		fireStopped = true;
		isShooting = false;
		
		StopSound();
	}
	
	// Update is called once per frame
	void Update () {
		
		UpdateReloadingTimer();
		
		Shooting();
		
	}
	
	void UpdateReloadingTimer() {
		if (reloadTimer > 0.0f) {
			reloadTimer -= Time.deltaTime;
		}
	}
	
	void Shooting() {
		// In single-shot mode a shot needs fireStopped to be set, and each shot clears it. Holding
		// fire therefore launches once, and another missile needs a FireStop in between.
		if ((singleShot) && (!fireStopped)) {
			return;
		}
		
		if (!isShooting) {
			return;
		}
		
		if (reloadTimer > 0.0f) {
			return;
		}
		
		if (reloadTimer <= 0.0f) {
			// Reaching this point means the delay has elapsed, so it is set again before firing.
			reloadTimer = reloadTime;
			Shoot();
		}
		
		fireStopped = false;
	}
	
	void Shoot() {
		

		PlayShootSound();
    	    
		SpawnProjectile(firehole.position);
		
		--ammo;
		if (ammo <= 0) {
			ammo = 0;
			FireStop();
			
			if (showAmmo) {
				NotificationCenter.DefaultCenter.PostNotification(this, "PlayerOutOfAmmo");
			}
		}

		if (showAmmo) {
			UpdateAmmoLabel();
		}
	}
	
	void SpawnProjectile(Vector3 sourcePosition) {
		
		// An ammo type without a case here keeps the previous prefab name.
		switch(ammoType) {
			case AmmoType.HomingMissile:
				rocketPrefabName = "HomingMissile";
				break;

			case AmmoType.FrozenMissile:
				rocketPrefabName = "HomingFrozenMissile";
				break;
				
		}
		
		GameObject projGO = ObjectPool.instance.GetObjectForType(rocketPrefabName, false);
    	if (projGO != null) {
			projGO.transform.parent = null;
			projGO.transform.position = sourcePosition;
			projGO.transform.rotation = this.gameObject.transform.rotation;
			
			// Activate is sent before the IDs are set because MissileWarhead.Activate resets
			// activatorID to -1.
			projGO.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
			MissileWarhead proj = projGO.GetComponent<MissileWarhead>();
			proj.activatorID = parentID;
			proj.ownerCarID = ownerCarTransformID;
		}
	}
		
	void PlayShootSound(){
		shootAudioSource.volume = 0.9f + Random.value * 0.5f;
		shootAudioSource.pitch = 0.95f + Random.value * 0.025f;
		shootAudioSource.Play();
	}
	
	void StopSound(){
		shootAudioSource.Stop();
	}
	
	public void SpawnRocket(){
		
		Debug.Log("Launching missile");
		
		GameObject view=targetGO.transform.parent.gameObject;
			
		if(view != null){
			GameObject projGO = ObjectPool.instance.GetObjectForType("HomingMissile", false);
			
			if (projGO != null) {
				// Spawned 5 units ahead of the launcher, then turned toward the nearest forward
				// waypoint instead of copying the launcher's rotation.
				projGO.transform.position = transform.position + transform.forward * 5;
				
				projGO.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
				projGO.SendMessage("LookAtNearestWP");
				MissileWarhead proj = projGO.GetComponent<MissileWarhead>();
				// The missile ignores colliders under targetGO's parent and gets that object's own
				// parent's ID as ownerCarID.
				proj.activatorID = view.GetInstanceID();
				
				if (view.transform.parent) {
					proj.ownerCarID = view.transform.parent.GetInstanceID();
				}
			}
		}
	}
	
}
