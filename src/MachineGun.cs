/*
 * Fires a gun either manually, as pooled bullets along the gun's forward axis, or automatically,
 * as direct hits on a target car's CarHealth. CountDownFinished enables firing, and OnRestart and
 * OnFinish disable it. FireStart and FireStop switch isShooting, and Update then fires once every
 * fireRate seconds while ammo lasts. Each shot uses one round; at zero the gun stops firing and,
 * when showAmmo is set, updates the label and posts notifications.
 */
using UnityEngine;

public class MachineGun : MonoBehaviour {
	
	public GameObject bullet;
	
	public Transform firehole;
	public Transform target;
	
	public CarHealth targetCarHealth;
	
	public float fireRate = 0.25f;
	public float damage = 5.0f;
	
	/// <summary>
	/// Percentage that getActualDamage applies to damage.
	/// </summary>
	public float DAMAGE_PERSENT = 100.0f;
	
	public AudioSource shootAudioSource;
	
	public float shootVolume = 0.6f;
	
	public GameObject muzzleFlashGO;
	
	public AudioClip shootSound;
	public AudioClip tailSound;
	
	public int maxAmmo = 50;
	public int ammo = 50;
	
	public float bulletSpeed = 300.0f;
	
	
	public bool isManualShooting = false;
	
	[HideInInspector]
	public bool isShooting;
	
	/// <summary>
	/// False until CountDownFinished; FireStart refuses to start while it is false.
	/// </summary>
	private bool isAvailable = false;
	
	private Renderer flashRenderer;
	
	public bool showAmmo = false;
	public UILabel ammoLabel;
	
	private string ammoAddedNotification = "PlayerAmmoAdded";
	
	/// <summary>
	/// Counts down to the next shot; FireStart sets it to zero so the first shot fires on the next
	/// Update.
	/// </summary>
	private float shootTimer = 0.1f;
	
	/// <summary>
	/// Set by each FireStop and cleared by FireStart, so the empty-clip notification is posted at
	/// most once per stop.
	/// </summary>
	private bool fireStopped = false;
	
	private string emptyClipNotification = "EmptyClip";
	
	private Vector3 hitPoint = Vector3.zero;
	
	public LayerMask hitCollisionMask;
	
	// Use this for initialization
	void Start () {
		
		isAvailable = false;
		
		shootAudioSource.minDistance = 5;
		shootAudioSource.volume = shootVolume;
		
		isShooting = false;
		
		
		flashRenderer = muzzleFlashGO.GetComponent<Renderer>();
		
		HideFlash();
		
		
		if (showAmmo) {
			UpdateAmmoLabel();
		}
		
		fireStopped = false;
		
	}
	
	
	// check methods responsible for initialization, restarting and respawn of shooting part
	
	public void OnRespawn() {
		FireStop();
	}
	
	public void OnRestart() {
		isAvailable = false;
		
		FireStop();
		
		Reload();
	}
	
	public void CountDownFinished() {
		isAvailable = true;
	}
	
	// check method responsible for finish of a race, player shouldn't be able to shoot when new race is starting
	public void OnFinish() {
		
		FireStop();
		
		isAvailable = false;
		
	}
	
	
	
	public void Reload() {
		ammo = maxAmmo;
		
		if (showAmmo) {
			UpdateAmmoLabel();
		}
		
	}
	
	public void AddMachineGunAmmo(int addAmmo) {
		ammo += addAmmo;
		
		// Ammo is capped at maxAmmo; adding 30 to 40 with a cap of 50 leaves 50.
		if (ammo > maxAmmo) {
			ammo = maxAmmo;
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
	
	private void ShowFlash(){
		flashRenderer.enabled = true;
	}
	
	private void HideFlash(){
		flashRenderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		Shooting();
		
	}

	
	void Shooting() {
		
		if (!isShooting) {
			return;
		}
		
		if (shootTimer > 0.0f) {
			shootTimer -= Time.deltaTime;
		}
		
		// At most one shot fires per frame, so a fireRate shorter than the frame time still fires
		// once per frame.
		if (shootTimer <= 0.0f) {
			shootTimer = fireRate;
			Shoot();
		}
		
		
	}
	
	// set isShooting to true
	public void FireStart() {
		
		// With no ammo, only the first FireStart after a FireStop posts the empty-clip
		// notification; later calls return silently.
		if (ammo <= 0) {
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
		
		shootTimer = 0.0f;
		isShooting = true;
		
		ShowFlash();
		
		StartSoundLoop();
		
		fireStopped = false;
	}
	
	// set isShooting to false
	public void FireStop() {
		
		fireStopped = true;
		isShooting = false;
		
		HideFlash();
		
		StopSoundLoop();
	}
	
	// replace target with new target
	public void SetNewTargetTransform(Transform newTargetTransform) {
		target = newTargetTransform;
		if (target != null) {
			targetCarHealth = target.GetComponent<CarHealth>();
		}
	}
	
	void Shoot() {
		
		PlayShootSound();
		
		Vector3 sourcePosition = firehole.position;
		
		if (isManualShooting) {
			Vector3 targetPosition = sourcePosition + transform.forward*1000;
			SpawnBullet(sourcePosition, targetPosition, getActualDamage());
		} else {
			// Automatic fire with no target returns before the ammo decrement, so no round is
			// spent.
			if (target == null) {
				return;
			}
			
			// The aim point is shifted up to 1.5 units to either side and up to 0.5 units
			// downward, and the resulting direction is passed to Hit.
			Vector3 correction = Vector3.left * (-1.5f + (3.0f * Random.value)) + Vector3.up * (-0.5f + 0.5f * Random.value);
			Vector3 targetPosition = target.position + correction;
			
			float shootingDistance = Vector3.Distance(targetPosition, sourcePosition);
			
			Vector3 rayDirection = targetPosition - sourcePosition;
			
			// Damage is applied at once at the collider point closest to the muzzle, with no
			// projectile or raycast.
			if(targetCarHealth!=null) {
				// found nearest collider of a player's car enemy
				Vector3 point = targetCarHealth.GetClosestPoint(sourcePosition); 
				// injure SOME damage to PLAYER
				targetCarHealth.Hit(getActualDamage(), point, rayDirection);
			}
		}
		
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
	
	private float getActualDamage() {
		// For example, damage 5 with DAMAGE_PERSENT 50 gives 2.5.
		return damage/100.0f*(DAMAGE_PERSENT);
	}
	
	void SpawnBullet(Vector3 sourcePosition, Vector3 targetPosition, float dmg) {
		// The pool may return null, and then the round is spent without a bullet.
		GameObject bulletGO = ObjectPool.instance.GetObjectForType("Bullet", false);
		if (bulletGO != null) {
			bulletGO.transform.parent = null;
			bulletGO.transform.position = sourcePosition;
			bulletGO.transform.rotation = this.gameObject.transform.rotation;
			
			Bullet bulletScript = bulletGO.GetComponent<Bullet>();
			bulletScript.DMG = dmg;
			bulletScript.speed = bulletSpeed;
			// Passes the distance from source to target, 1000 units in manual mode, to
			// ActivateBullet.
			bulletScript.ActivateBullet( (targetPosition - sourcePosition).magnitude ); 
		}
	}
	
	void PlayShootSound(){
		// Random volume (0.9 to 1.4) and pitch (0.95 to 0.975) make each shot sound slightly
		// different.
		shootAudioSource.volume = 0.9f + Random.value * 0.5f;
		shootAudioSource.pitch = 0.95f + Random.value * 0.025f;
		shootAudioSource.Play();
	}
	
	void StartSoundLoop() {
		shootAudioSource.volume = 0.9f + Random.value * 0.5f;
		shootAudioSource.pitch = 0.95f + Random.value * 0.025f;
		shootAudioSource.Play();
	}
	
	void StopSoundLoop() {
		shootAudioSource.Stop();
	}
}
