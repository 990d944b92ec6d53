/*
 * Slows the attached vehicle to a fraction of its speed for a set time, showing ice and pooled
 * snow particles while a coroutine counts the time down. FreezeForSeconds starts the effect and is
 * ignored while one is already running. Each player tap through Touched cuts the remaining time by
 * an equal share. StopEffect, used on respawn and restart, cancels the countdown and restores the
 * vehicle. Notifications are posted only for the player's car.
 */
using UnityEngine;
using System.Collections;

public class FreezeEffect: MonoBehaviour {

	private SimpleVehicle vehicle;
	
	public float speedSlowCoeff = 0.25f;
	public float touchesCount = 6;
	private float timeDropPerTouch;
	private float timeLeft;

	private GameObject freezeEffect;
	private GameObject tapEffect;
	public GameObject ice;

	private ParticleEmitter freezeEmitter;
	private ParticleEmitter tapEmitter;

	private bool isActivated;

	private string FreezeNotification = "PlayerFrozen";
	private string PlayerUnfrozenNotification = "PlayerUnfrozen";
	private string FrosenTapNotification = "PlayerFrozenTap";

	void Start () {
		vehicle = gameObject.GetComponent<SimpleVehicle>();
		if (vehicle == null) {
			Debug.LogError("FreezeEffect: can't find SimpleVehicle");
			return;
		}
	}

	public void FreezeForSeconds(float time) {
		if (isActivated) {
			return;
		}

		// Splits the duration evenly across the taps, e.g. 3 seconds and 6 taps gives 0.5 seconds
		// per tap, so six taps clear it.
		timeDropPerTouch = time / touchesCount;

		ActivateEffect(time);
	}

	private void ActivateEffect(float time) {
		if (isActivated) {
			return;
		}
		
		if (ice != null) {
			ice.SetActive(true);
		}
		if (vehicle.ControlledByPlayer) {
			int count = PlayerPrefs.GetInt("Freezers", 0);
			PlayerPrefs.SetInt("Freezers", count + 1);
			NotificationCenter.DefaultCenter.PostNotification(this, FreezeNotification);
		}
		isActivated = true;

		freezeEffect = ObjectPool.instance.GetObjectForType("SnowTrail", false);
		if (freezeEffect != null) {
			freezeEffect.transform.parent = transform;
			freezeEffect.transform.position = transform.position;
			freezeEmitter = freezeEffect.GetComponent<ParticleEmitter>();
			freezeEmitter.emit = true;
		}

		if (vehicle.ControlledByPlayer) {
			tapEffect = ObjectPool.instance.GetObjectForType("SnowTap", false);
			if (tapEffect != null) {
				tapEffect.transform.position = transform.position;
				tapEffect.transform.parent = transform;
				tapEmitter = tapEffect.GetComponent<ParticleEmitter>();
			}
		}

		// Applied here and reset to 1 on deactivation.
		vehicle.fakeSlowDownCoeff = speedSlowCoeff;
		
		timeLeft = time;
		// Started by name so that StopEffect can stop it by the same name.
		StartCoroutine("TrackEffectTime");
	}

	private IEnumerator TrackEffectTime() {
		while (timeLeft > 0) {
			// Time is only checked every half second, so the effect can outlast its nominal time,
			// e.g. 1.2 goes 0.7, 0.2, -0.3 and ends after 1.5 seconds.
			yield return new WaitForSeconds(0.5f);
			timeLeft -= 0.5f;
		}
		DeactivateEffect();
	}

	public void OnRespawn() {
		StopEffect();
	}

	public void OnRestart() {
		StopEffect();
	}

	public void StopEffect() {
		if (!isActivated) {
			return;
		}

		StopCoroutine("TrackEffectTime");
		timeLeft = 0;
		DeactivateEffect();
	}

	private void DeactivateEffect() {
		if (!isActivated) {
			return;
		}
		
		if (ice != null) {
			ice.SetActive(false);
		}
		if (vehicle.ControlledByPlayer && isActivated) {
			NotificationCenter.DefaultCenter.PostNotification(this, PlayerUnfrozenNotification);
		}
		vehicle.fakeSlowDownCoeff = 1;

		if (freezeEffect != null) {
			if (freezeEmitter) {
				freezeEmitter.emit = false;
			}
			// Detached before pooling so the pooled particles no longer move with this car.
			freezeEffect.transform.parent = null;
			freezeEffect.SetActive(false);
			ObjectPool.instance.PoolObject(freezeEffect);
		}

		if (tapEffect != null) {
			if (tapEmitter) {
				tapEmitter.emit = false;
			}
			tapEffect.transform.parent = null;
			tapEffect.SetActive(false);
			ObjectPool.instance.PoolObject(tapEffect);
		}

		// Cleared so the next activation takes fresh objects from the pool.
		freezeEmitter = null;
		tapEmitter = null;

		isActivated = false;
	}

	public void Touched() {
		if (!vehicle.ControlledByPlayer) {
			return;
		}
		// Taps after the time has run out do nothing.
		if (timeLeft > 0) {
			NotificationCenter.DefaultCenter.PostNotification(this, FrosenTapNotification);
			timeLeft -= timeDropPerTouch;
			if (tapEmitter != null) {
				tapEmitter.Emit();
			}
		}
	}
}
