/*
 * Plays a car's engine and effect audio, driven by the SimpleVehicle on the parent object. Start
 * registers this controller with the vehicle and creates seven AudioSources on this object: a
 * warming loop, one looping source for each gear from 1 to 5, and one shared effect source.
 * CountDownStart plays the warming loop, and CountDownFinished turns on per-frame tracking. Update
 * then follows vehicle.fakeCurrentGear, crossfades between gear loops in ShiftGears, and raises
 * the pitch with acceleration and overspeed.
 */
using UnityEngine;
using System.Collections;

public class CarSoundController : MonoBehaviour {
	public AudioClip warmingEngineSound;
	public AudioClip engine1Sound;
	public AudioClip engine2Sound;
	public AudioClip engine3Sound;
	public AudioClip engine4Sound;
	public AudioClip engine5Sound;
	public AudioClip respawnSound;
	
	public AudioClip ricochetSound;
	public AudioClip bulletHitAudio;
	public AudioClip explosionAudio;
	
	private AudioSource warmingEngineAudio;
	private AudioSource engine1Audio;
	private AudioSource engine2Audio;
	private AudioSource engine3Audio;
	private AudioSource engine4Audio;
	private AudioSource engine5Audio;
	private AudioSource effectAudio;
	
	public float warmingEngineSoundVolume = 1f;
	
	/// <summary>
	/// SetupSounds overwrites engineMaxVolume with opponentMaxVolume, or for the player's car with
	/// playerMaxVolume doubled (0.3 becomes 0.6). ShiftGears fades gear loops between 0 and this
	/// value.
	/// </summary>
	private float opponentMaxVolume = 100f;
	private float playerMaxVolume = 0.3f;
	private float engineMaxVolume = 0.1f;
	private float ambientSoundVolume = 0.25f;
	
	private SimpleVehicle vehicle;
	private int currentGear;
	
	/// <summary>
	/// Stays false until CountDownFinished, so gear and pitch tracking are skipped during the
	/// countdown.
	/// </summary>
	private bool isNeedToUpdateEngineSounds = false;
	/// <summary>
	/// True while ShiftGears runs, and shiftingFromGear holds the gear being faded out, so a shift
	/// that starts during a crossfade can silence that gear first.
	/// </summary>
	private bool shiftingGear = false;
	private int shiftingFromGear;
	
	private float tirestSoundVolume;
	// Use this for initialization
	void Start () {
		vehicle = gameObject.transform.parent.GetComponent<SimpleVehicle>();
		if(vehicle!=null){
			vehicle.soundController = this;
		}
		SetupSounds();
	}
	
	// Update is called once per frame
	void Update () {
		UpdateSound();
	}
	
	private void UpdateSound(){
		if(!isNeedToUpdateEngineSounds){
			return;
		}
		if(currentGear != vehicle.fakeCurrentGear){
			SwitchEngineSounds(vehicle.fakeCurrentGear);
		}
		UpdatePitchForCurrentEngineSound();
	}
	
	private void UpdatePitchForCurrentEngineSound(){
		// Gear 0, and any gear at or beyond FakeGearRatio.Count, keeps its current pitch.
		if(currentGear > 0 && currentGear < vehicle.FakeGearRatio.Count){
			// Pitch is 0.8 plus a fifth of the acceleration curve value, so 0.5 gives 0.9. Above
			// fakeMaxSpeed it also gains a fifth of the overspeed fraction: speed 120 with a
			// maximum of 100 adds 0.04.
			float pitch = 0.8f+vehicle.currentAccelerationCurveValue*0.2f;
			if(vehicle.carSpeed > vehicle.fakeMaxSpeed){
				pitch+=(vehicle.carSpeed / vehicle.fakeMaxSpeed - 1)/5f;
			}
			pitchForGear(currentGear,pitch);
		}
	}
	
	private void SwitchEngineSounds(int newGear){
		// Leaving gear 0 starts the new loop at once, with no crossfade. Switching to gear 0 only
		// records the gear and leaves any playing loop untouched.
		if(currentGear == 0 && newGear > 0){
			playEngineForGear(newGear);
		}else if(newGear != 0){
			if(shiftingGear){
				// Starting the coroutine by name is what lets StopCoroutine cancel it. The gear
				// that crossfade was fading out is stopped here because the coroutine's final step
				// will no longer run.
				StopCoroutine("ShiftGears");
				stopEngineForGear(shiftingFromGear);
			}
			StartCoroutine("ShiftGears", newGear);
		}
		// This must come after StartCoroutine, because the coroutine runs up to its first yield
		// immediately and reads currentGear as the gear being left.
		currentGear = newGear;
	}
	
	/// <summary>
	/// Crossfades over half a second. The new gear's loop rises from 0 to engineMaxVolume while the
	/// previous loop, restarted at full volume, falls to half, so at 0.25 s they are at 0.5 and
	/// 0.75 of the maximum. The previous loop is then stopped.
	/// </summary>
	private IEnumerator ShiftGears(int newGear){
		float timer = 0.0f;
		float gearShiftTime = 0.5f;
		int previousGear = currentGear;
		shiftingFromGear = previousGear;
		shiftingGear = true;
		pitchForGear(newGear,0.8f);
		playEngineForGear(newGear);
		
		volumeForGear(previousGear, engineMaxVolume);
		playEngineForGear(previousGear);
		
		// On a downshift the outgoing loop plays at pitch 1 while it fades.
		if(previousGear > newGear){
			pitchForGear(previousGear,1f);
		}
		while (timer < gearShiftTime) {
			timer += Time.deltaTime;
			volumeForGear(newGear,timer/gearShiftTime*engineMaxVolume);
			volumeForGear(previousGear,(1-timer/gearShiftTime/2)*engineMaxVolume);
			yield return null;
		}
		stopEngineForGear(previousGear);
		shiftingGear = false;
	}
	/// <summary>
	/// Gears outside 1 to 5, including 0, do nothing here or in the three helpers below.
	/// </summary>
	private void playEngineForGear(int gear){
		switch(gear){
			case 1:
				engine1Audio.enabled = true;
				engine1Audio.Play();
				break;
			case 2:
				engine2Audio.enabled = true;
				engine2Audio.Play();
				break;
			case 3:
				engine3Audio.enabled = true;
				engine3Audio.Play();
				break;
			case 4:
				engine4Audio.enabled = true;
				engine4Audio.Play();
				break;
			case 5:
				engine5Audio.enabled = true;
				engine5Audio.Play();
				break;
		}
	}
	private void stopEngineForGear(int gear){
		switch(gear){
			case 1:
				engine1Audio.Stop();
				engine1Audio.enabled = false;
				break;
			case 2:
				engine2Audio.Stop();
				engine2Audio.enabled = false;
				break;
			case 3:
				engine3Audio.Stop();
				engine3Audio.enabled = false;
				break;
			case 4:
				engine4Audio.Stop();
				engine4Audio.enabled = false;
				break;
			case 5:
				engine5Audio.Stop();
				engine5Audio.enabled = false;
				break;
		}
	}
	private void pitchForGear(int gear, float pitch){

		switch(gear){
			case 1:
				engine1Audio.pitch = pitch;
				break;
			case 2:
				engine2Audio.pitch = pitch;
				break;
			case 3:
				engine3Audio.pitch = pitch;
				break;
			case 4:
				engine4Audio.pitch = pitch;
				break;
			case 5:
				engine5Audio.pitch = pitch;
				break;
		}
	}
	private void volumeForGear(int gear, float volume){
		switch(gear){
			case 1:					
				engine1Audio.volume = volume;
				break;
			case 2:
				engine2Audio.volume = volume;
				break;
			case 3:
				engine3Audio.volume = volume;
				break;
			case 4:
				engine4Audio.volume = volume;
				break;
			case 5:
				engine5Audio.volume = volume;
				break;
		}
	}
	
	/// <summary>
	/// Returning to gear 0 means the first gear reported after the countdown starts its loop
	/// directly.
	/// </summary>
	private void Reset(){		
		StopCoroutine("ShiftGears");
		StopAllSounds();
		currentGear = 0;
	}
	
	public void CountDownStart(){
		Reset();
		isNeedToUpdateEngineSounds = false;
		warmingEngineAudio.enabled = true;
		warmingEngineAudio.volume = engineMaxVolume;
		warmingEngineAudio.Play();
	}
	
	public void CountDownFinished(){
		warmingEngineAudio.Stop();
		warmingEngineAudio.enabled = false;
		// The next Update compares gear 0 with the vehicle's gear and starts that gear's loop.
		isNeedToUpdateEngineSounds = true;
	}
	
	public void OnRespawn(){
		PlayRespawnSound();
	}
	
	/// <summary>
	/// All effects share effectAudio, so starting one cuts off any effect still playing. Volume is
	/// random between 0.5 and 1, and pitch between 0.7 and 1.4.
	/// </summary>
	public void PlayBulletHitSound(){
		effectAudio.volume = 0.5f+Random.value*0.5f;
		effectAudio.pitch = 0.7f+Random.value*0.7f;
		effectAudio.clip = bulletHitAudio;
		effectAudio.Play();
	}
	
	public void PlayRicochetSound(){
		effectAudio.volume = 0.5f+Random.value*0.5f;
		effectAudio.pitch = 0.7f+Random.value*0.7f;
		effectAudio.clip = ricochetSound;
		effectAudio.Play();
	}
	
	/// <summary>
	/// Explosion and respawn play at full volume, with pitch between 0.8 and 1.0.
	/// </summary>
	public void PlayExplosionSound(){
		effectAudio.volume = 1f;
		effectAudio.pitch = 0.8f+Random.value*0.2f;
		effectAudio.clip = explosionAudio;
		effectAudio.Play();
	}
	
	public void PlayRespawnSound(){
		effectAudio.volume = 1;
		effectAudio.pitch = 0.8f+Random.value*0.2f;
		effectAudio.clip = respawnSound;
		effectAudio.Play();
	}
	
	private void SetupSounds(){
		engineMaxVolume = opponentMaxVolume;
		
		warmingEngineAudio = this.gameObject.AddComponent("AudioSource") as AudioSource;
		warmingEngineAudio.loop = true;
		warmingEngineAudio.playOnAwake = false;
		warmingEngineAudio.clip = warmingEngineSound;
		
		engine1Audio = this.gameObject.AddComponent("AudioSource") as AudioSource;
		engine1Audio.loop = true;
		engine1Audio.playOnAwake = false;
		engine1Audio.clip = engine1Sound;
			
		engine2Audio = this.gameObject.AddComponent("AudioSource") as AudioSource;
		engine2Audio.loop = true;
		engine2Audio.playOnAwake = false;
		engine2Audio.clip = engine2Sound;
		
		engine3Audio = this.gameObject.AddComponent("AudioSource") as AudioSource;
		engine3Audio.loop = true;
		engine3Audio.playOnAwake = false;
		engine3Audio.clip = engine3Sound;
		
		engine4Audio = this.gameObject.AddComponent("AudioSource") as AudioSource;
		engine4Audio.loop = true;
		engine4Audio.playOnAwake = false;
		engine4Audio.clip = engine4Sound;
		
		engine5Audio = this.gameObject.AddComponent("AudioSource") as AudioSource;
		engine5Audio.loop = true;
		engine5Audio.playOnAwake = false;
		engine5Audio.clip = engine5Sound;
		
		effectAudio = this.gameObject.AddComponent("AudioSource") as AudioSource;
		effectAudio.loop = false;
		effectAudio.playOnAwake = false;
		effectAudio.clip = bulletHitAudio;
		effectAudio.minDistance = 10;
		effectAudio.maxDistance = 50;
		
		if(vehicle.ControlledByPlayer){
			engineMaxVolume = playerMaxVolume;
			engine1Audio.priority = 200;
			engine2Audio.priority = 200;
			engine3Audio.priority = 200;
			engine4Audio.priority = 200;
			engine5Audio.priority = 200;
		}
		
		engine1Audio.volume = engineMaxVolume;
		engine2Audio.volume = engineMaxVolume;
		engine3Audio.volume = engineMaxVolume;
		engine4Audio.volume = engineMaxVolume;
		engine5Audio.volume = engineMaxVolume;
		
		float minDist = 5.0f;
		float maxDist = 25.0f;
		
		// This block runs after the first player block and overrides its priority, leaving 20, and
		// it doubles the volume. Player engines are audible from 50 to 100 instead of 5 to 25.
		if(vehicle.ControlledByPlayer){
			minDist = 50f;
			maxDist = 100f;
			engine1Audio.priority = 20;
			engine2Audio.priority = 20;
			engine3Audio.priority = 20;
			engine4Audio.priority = 20;
			engine5Audio.priority = 20;
			engineMaxVolume *= 2f;
			engine1Audio.volume = engineMaxVolume;
			engine2Audio.volume = engineMaxVolume;
			engine3Audio.volume = engineMaxVolume;
			engine4Audio.volume = engineMaxVolume;
			engine5Audio.volume = engineMaxVolume;
		}
		
		engine1Audio.minDistance = minDist;
		engine2Audio.minDistance = minDist;
		engine3Audio.minDistance = minDist;
		engine4Audio.minDistance = minDist;
		engine5Audio.minDistance = minDist;
		
		engine1Audio.maxDistance = maxDist;
		engine2Audio.maxDistance = maxDist;
		engine3Audio.maxDistance = maxDist;
		engine4Audio.maxDistance = maxDist;
		engine5Audio.maxDistance = maxDist;
		
		// CountDownStart sets this volume again before it plays the warming loop.
		warmingEngineAudio.volume = engineMaxVolume;
		warmingEngineAudio.minDistance = 10;
	}
	
	private void StopAllSounds(){
		StopAllEngineSounds();
	}
	
	private void StopAllEngineSounds(){
		engine1Audio.Stop();
		engine2Audio.Stop();
		engine3Audio.Stop();
		engine4Audio.Stop();
		engine5Audio.Stop();
		
		engine1Audio.enabled = false;
		engine2Audio.enabled = false;		
		engine3Audio.enabled = false;
		engine4Audio.enabled = false;
		engine5Audio.enabled = false;
	}
}
