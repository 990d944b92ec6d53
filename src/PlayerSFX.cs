/*
 * Plays the player's sound effects in response to notification-center events. Start subscribes to
 * the events and builds five AudioSources on this object: a looping channel for the nitro whine
 * and abort, and one channel each for the nitro start, instant one-shots, hazard warnings and
 * mentor voice lines. Nitro activation starts a coroutine that raises the loop's pitch, while
 * deactivation, respawn or restart switch to one that lowers the pitch and then stops the loop.
 * Mentor lines are dropped while the mentor or hazard channel is busy.
 */
using UnityEngine;
using System.Collections;

public class PlayerSFX : MonoBehaviour
{
	public AudioClip	nitroStartSound;
	public AudioClip	nitroPitchSound;
	public AudioClip	nitroAbortSound;

	public AudioClip	emptyClipSound;

	public AudioClip	mentorAmmoAdded;
	public AudioClip	mentorBoostAdded;
	public AudioClip	mentorBoostEngaged;
	public AudioClip	mentorBoostDepleted;
	public AudioClip	mentorRepaired;

	public AudioClip	watchOut;
	public AudioClip	incomingMissile;
	public AudioClip	underFire;
	
	public AudioClip	outOfAmmo;
	public AudioClip	shieldActivated;
	public AudioClip	frozen;
	public AudioClip	playerKilled;

	public AudioClip	frozenTapSound;
	public AudioClip	unfrozenSound;

	/// <summary>
	/// Created in SetupSounds rather than assigned in the Inspector, so the handlers need Start to
	/// have run first.
	/// </summary>
	AudioSource			effectAudio;
	AudioSource			nitroStartAudio;
	AudioSource			instantEvents;
	AudioSource			hazardWarning;
	AudioSource			mentor;

	private bool		isShuttingDown = false;

	/// <summary>
	/// Starts at the same 0.5 floor that NitroPitchDown clamps to; each activation replaces it with
	/// startNitroPitch.
	/// </summary>
	float		currentNitroPitch = 0.5f;
	float		startNitroPitch = 0.75f;
	float		maxNitroPitch = 1.25f;
	/// <summary>
	/// Scaled by 0.1 in the coroutines, so the pitch rises by 0.01 per step and falls by 0.06 per
	/// step.
	/// </summary>
	float		nitroPitchChangeSpeed = 0.1f;
	
	void Start ()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerNitroActivated");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerNitroDeActivated");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerNitroDepleted");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerNitroAborted");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerRespawn");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerRestart");
		NotificationCenter.DefaultCenter.AddObserver(this, "EmptyClip");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerFrozenTap");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerUnfrozen");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerFrozen");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerKilled");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerAmmoAdded");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerBoostAdded");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerRepaired");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerOutOfAmmo");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerRocketTriggered");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerShieldActivated");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerBoostEngaged");
		NotificationCenter.DefaultCenter.AddObserver(this, "TakingGunFire");

		SetupSounds();
	}

	void OnApplicationQuit()
	{
		isShuttingDown = true;
		
		RemoveNotificationEventObservers();
	}
	
	void OnDestroy()
	{
		if (!isShuttingDown)
			RemoveNotificationEventObservers();
	}
	
	private void RemoveNotificationEventObservers()
	{
		if (!NotificationCenter.DefaultCenter)
			return;
		
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerNitroActivated");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerNitroDeActivated");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerNitroDepleted");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerNitroAborted");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerRespawn");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerRestart");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "EmptyClip");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerFrozenTap");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerUnfrozen");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerFrozen");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerKilled");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerAmmoAdded");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerBoostAdded");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerRepaired");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerOutOfAmmo");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerRocketTriggered");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerShieldActivated");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerBoostEngaged");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "TakingGunFire");
	}

	public void PlayerRespawn()
	{
		PlayerNitroDeActivated();
	}

	public void PlayerRestart()
	{
		PlayerNitroDeActivated();
	}
	
	private void SetupSounds()
	{
		// The string overload of AddComponent returns a Component, hence the cast; each call adds
		// a separate source, so the channels can sound at the same time.
		effectAudio = gameObject.AddComponent("AudioSource") as AudioSource;
		effectAudio.loop = true;
		effectAudio.volume = 0.25f;
		effectAudio.playOnAwake = false;

		nitroStartAudio = gameObject.AddComponent("AudioSource") as AudioSource;
		nitroStartAudio.loop = false;
		nitroStartAudio.volume = 1;
		nitroStartAudio.playOnAwake = false;
		nitroStartAudio.clip = nitroStartSound;

		instantEvents = gameObject.AddComponent("AudioSource") as AudioSource;
		instantEvents.loop = false;
		instantEvents.volume = 1;
		instantEvents.playOnAwake = false;

		mentor = gameObject.AddComponent("AudioSource") as AudioSource;
		mentor.loop = false;
		mentor.volume = 1;
		mentor.playOnAwake = false;

		hazardWarning = gameObject.AddComponent("AudioSource") as AudioSource;
		hazardWarning.loop = false;
		hazardWarning.volume = 1;
		hazardWarning.playOnAwake = false;
	}
	
	public void PlayerNitroActivated()
	{
		nitroStartAudio.Play();
		
		currentNitroPitch = startNitroPitch;
		// Raises the loop volume from its 0.25 setup value.
		effectAudio.volume = 0.7f;
		effectAudio.loop = true;
		effectAudio.pitch = startNitroPitch;
		effectAudio.clip = nitroPitchSound;
		effectAudio.Play();
		
		// Stops any running pitch-down first, so two coroutines never change currentNitroPitch at
		// once; StopCoroutine by name only stops coroutines started by name, which is why both are
		// started with strings.
		StopCoroutine("NitroPitchDown");
		StartCoroutine("NitroPitchUp");
	}
	
	public void PlayerNitroAborted()
	{
		// Reuses the nitro channel: with loop off and pitch back at 1, the abort clip plays once
		// at normal speed and replaces the whine.
		effectAudio.loop = false;
		effectAudio.pitch = 1;
		effectAudio.clip = nitroAbortSound;
		effectAudio.Play();
	}

	public void EmptyClip()
	{
		instantEvents.clip = emptyClipSound;
		instantEvents.Play();
	}

	public void PlayerFrozenTap()
	{
		instantEvents.clip = frozenTapSound;
		instantEvents.Play();
	}

	public void PlayerUnfrozen()
	{
		instantEvents.clip = unfrozenSound;
		instantEvents.Play();
	}

	public void PlayerKilled()
	{
		// Randomises the pitch between 0.9 and 1.1; the pitch stays on instantEvents, so the next
		// empty-clip, tap or unfreeze sound plays at it too.
		instantEvents.pitch = 0.9f + UnityEngine.Random.value * 0.2f;
		instantEvents.clip = playerKilled;
		instantEvents.Play();
	}

	public void PlayerRocketTriggered()
	{
		WatchOut();
		// The specific warning follows 0.8 seconds later, but it checks isPlaying, so it is
		// dropped if the watch-out clip or another warning is still sounding.
		Invoke("RocketWarning", 0.8f);
	}

	public void TakingGunFire()
	{
		WatchOut();
		Invoke("GunFireWarning", 0.8f);
	}

	void WatchOut()
	{
		// Returns while any warning is playing, so overlapping hazard events do not cut each other
		// off.
		if (hazardWarning.isPlaying)
			return;

		hazardWarning.clip = watchOut;
		hazardWarning.Play();
	}

	void RocketWarning()
	{
		if (hazardWarning.isPlaying)
			return;

		hazardWarning.clip = incomingMissile;
		hazardWarning.Play();
	}

	void GunFireWarning()
	{
		if (hazardWarning.isPlaying)
			return;

		hazardWarning.clip = underFire;
		hazardWarning.Play();
	}

	public void PlayerFrozen()
	{
		// A mentor line never interrupts another mentor line or a hazard warning; an event that
		// arrives while either is busy is lost, not queued.
		if (mentor.isPlaying)
			return;
		if (hazardWarning.isPlaying)
			return;

		mentor.clip = frozen;
		mentor.Play();
	}

	public void PlayerShieldActivated()
	{
		if (mentor.isPlaying)
			return;
		if (hazardWarning.isPlaying)
			return;

		mentor.clip = shieldActivated;
		mentor.Play();
	}

	public void PlayerOutOfAmmo()
	{
		if (mentor.isPlaying)
			return;
		if (hazardWarning.isPlaying)
			return;

		mentor.clip = outOfAmmo;
		mentor.Play();
	}

	public void PlayerRepaired()
	{
		if (mentor.isPlaying)
			return;
		if (hazardWarning.isPlaying)
			return;

		mentor.clip = mentorRepaired;
		mentor.Play();
	}

	public void PlayerAmmoAdded()
	{
		if (mentor.isPlaying)
			return;
		if (hazardWarning.isPlaying)
			return;

		mentor.clip = mentorAmmoAdded;
		mentor.Play();
	}

	public void PlayerBoostAdded()
	{
		if (mentor.isPlaying)
			return;
		if (hazardWarning.isPlaying)
			return;

		mentor.clip = mentorBoostAdded;
		mentor.Play();
	}

	public void PlayerBoostEngaged()
	{
		if (mentor.isPlaying)
			return;
		if (hazardWarning.isPlaying)
			return;

		mentor.clip = mentorBoostEngaged;
		mentor.Play();
	}

	public void PlayerNitroDepleted()
	{
		if (mentor.isPlaying)
			return;
		if (hazardWarning.isPlaying)
			return;

		mentor.clip = mentorBoostDepleted;
		mentor.Play();
	}

	public void PlayerNitroDeActivated()
	{
		StopCoroutine("NitroPitchUp");
		StartCoroutine("NitroPitchDown");
	}
	
	/// <summary>
	/// Each step adds 0.01 and then waits 0.01 seconds, at least one frame; from 0.75 it takes
	/// about 50 steps to reach 1.25.
	/// </summary>
	IEnumerator NitroPitchUp() {
		while (currentNitroPitch < maxNitroPitch) {
			currentNitroPitch += nitroPitchChangeSpeed * 0.1f;
			effectAudio.pitch = currentNitroPitch;
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	IEnumerator NitroPitchDown() {
		while (currentNitroPitch > 0.5f) {
			// Falls six times faster than the rise: from 1.25, subtracting 0.06 per step leaves
			// 0.53 after 12 steps, and the 13th step passes 0.5, so the pitch is clamped there and
			// the loop stops.
			currentNitroPitch -= (nitroPitchChangeSpeed * 0.1f) * 6;
			effectAudio.pitch = currentNitroPitch;
			if (currentNitroPitch <= 0.5f) {
				currentNitroPitch = 0.5f;
				effectAudio.Stop();
			}
			yield return new WaitForSeconds(0.01f);
		}
	}
}
