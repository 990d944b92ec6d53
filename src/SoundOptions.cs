/*
 * Controls music and effects volume. Effects use the global AudioListener volume, and music is one
 * AudioSource excluded from it. Levels come from PlayerPrefs, are pushed to the settings sliders
 * after each scene load, and are saved whenever a slider changes. Around scene transitions both
 * volumes drop to zero and then fade back up to the saved targets.
 */
using UnityEngine;
using System.Collections;

public class SoundOptions : MonoBehaviour {
	
	public float musicVolume = 0.8f;
	public float sfxVolume = 1.0f;
	
	public AudioSource musicAudioSource;
	
	public UISlider 	musicVolumeSlider;
	public UISlider 	sfxVolumeSlider;
	
	string musicVolumePrefName = "musicVolume";
	string sfxVolumePrefName = "sfxVolume";
	string sfxChangeNotification = "SFXVolumeChanged";
	string musicChangeNotification = "musicVolumeChanged";
	
	float sfxVolBackup = 1.0f;
	float musicVolBackup = 0.5f;
	
	bool isShuttingDown;
	
	void Awake()
	{
		// Keeps music independent of AudioListener.volume, which serves as the effects volume.
		musicAudioSource.ignoreListenerVolume = true;
	}
	
	void Start ()
	{
		SetUpSliders();
	}
	
	public void ResetVolumes()
	{
		musicVolume = PlayerPrefs.GetFloat(musicVolumePrefName, 0.8f);
		sfxVolume = PlayerPrefs.GetFloat(sfxVolumePrefName, 1.0f);
		
		ChangeSfxVolumeTemporary(sfxVolume);
		ChangeMusicVolumeTemporary(musicVolume);
	}
	
	// Handle shutting down the application
	void OnApplicationQuit ()
	{
		isShuttingDown = true;
		// Remove event listening
		RemoveNotificationEventObservers ();
	}		
	
	void OnDestroy()
	{
		if (!isShuttingDown)
		{
			RemoveNotificationEventObservers();
		}
	}
	
	void RemoveNotificationEventObservers()
	{
		if ( !NotificationCenter.DefaultCenter )
			return;
		NotificationCenter.DefaultCenter.RemoveObserver (this, "ScenesTransactionFinished");
		NotificationCenter.DefaultCenter.RemoveObserver (this, "ScenesTransactionStarted");
	}
	
	/// <summary>
	/// Re-registers the transition observers on every scene load, removing them first so earlier
	/// registrations are dropped before adding. It then re-reads settings for the new scene's
	/// sliders.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		NotificationCenter.DefaultCenter.RemoveObserver (this, "ScenesTransactionFinished");
		NotificationCenter.DefaultCenter.RemoveObserver (this, "ScenesTransactionStarted");
		
		NotificationCenter.DefaultCenter.AddObserver (this, "ScenesTransactionFinished");
		NotificationCenter.DefaultCenter.AddObserver (this, "ScenesTransactionStarted");
	
		SetUpSliders();	
	}
	
	void SetUpSliders()
	{
		musicVolume = PlayerPrefs.GetFloat(musicVolumePrefName, 0.8f);
		sfxVolume = PlayerPrefs.GetFloat(sfxVolumePrefName, 1.0f);
		// The fade after a scene transition rises to these settings.
		sfxVolBackup = sfxVolume;
		musicVolBackup = musicVolume;
		
		// GameObject.Find skips inactive objects, so the settings panel and sliders must be active
		// when this runs. The panel is hidden at the end.
		GameObject sliderPanel = GameObject.Find("UIPanel - Settings");
		
		if (sliderPanel == null)
		{
			return;
		}
		
		GameObject	musicSlider = 	GameObject.Find("Slider - Music");
		GameObject	sfxSlider = 	GameObject.Find("Slider - SFX");
		
		if (musicSlider != null)
		{
			musicVolumeSlider = musicSlider.GetComponent<UISlider>();
		}
		
		if (musicVolumeSlider != null)
		{
			musicVolumeSlider.sliderValue = musicVolume;
		}
		
		if (sfxSlider != null)
		{
			sfxVolumeSlider = sfxSlider.GetComponent<UISlider>();
		}
		
		
		if (sfxVolumeSlider != null)
		{
			sfxVolumeSlider.sliderValue = sfxVolume;
		}
		
		NGUITools.SetActive(sliderPanel, false);

	}
	
	// MUFFLE SOUNDS DURING SCENES TRANSITION
	
	public void ScenesTransactionStarted()
	{
		StopCoroutine("ChangeSfxVolume");
		// Keeps the current levels as fade targets before zeroing them. ChangeSfxVolume(0f) and
		// ChangeMusicVolume(0f) also set the fields to zero.
		sfxVolBackup = sfxVolume;
		musicVolBackup = musicVolume;
		
		ChangeSfxVolume(0f);
		ChangeMusicVolume(0f);
	}
	
	public void ScenesTransactionFinished()
	{
		StartCoroutine("ChangeSfxVolume");
	}
	
	/// <summary>
	/// Raises both volumes from 0 by Time.deltaTime per frame, about one unit per second, clamped
	/// to the backups; a 0.8 target takes about 0.8 s. It ends once both targets are reached, or at
	/// once if a target is 0. Only the temporary setters are used, so the volume fields keep their
	/// values.
	/// </summary>
	IEnumerator ChangeSfxVolume()
	{
		bool 		readyToQuit = false;
		float		currSfxVol = 0;
		float		currMusVol = 0;
		
		while (readyToQuit == false)
		{
			if (currSfxVol < sfxVolBackup)
			{
				currSfxVol += Time.deltaTime;
				
				if (currSfxVol > sfxVolBackup)
				{
					currSfxVol = sfxVolBackup;
				}
				
				ChangeSfxVolumeTemporary(currSfxVol);
			}
			
			if (currMusVol < musicVolBackup)
			{
				currMusVol += Time.deltaTime;
				
				if (currMusVol > musicVolBackup)
				{
					currMusVol = musicVolBackup;
				}
			
				ChangeMusicVolumeTemporary(currMusVol);
			}
			
			if (currSfxVol >= sfxVolBackup && currMusVol >= musicVolBackup)
			{
				readyToQuit = true;
			}
			
			yield return null;
		}
	}
	
	
	// on slider change
	public void OnSfxVolumeChange(float newValue)
	{
		ChangeSfxVolume(newValue);
		// Unlike a music change, an effects change posts no notification.
		PlayerPrefs.SetFloat(sfxVolumePrefName, newValue);
	}
	
	public void OnMusicVolumeChange(float newValue)
	{
		ChangeMusicVolume(newValue);
		PlayerPrefs.SetFloat(musicVolumePrefName, newValue);
		NotificationCenter.DefaultCenter.PostNotification(this, musicChangeNotification);
	}
	
	// set variable and global sound vol
	public void ChangeSfxVolume(float newValue)
	{
		sfxVolume = newValue;
		// Sets the whole listener volume, so every source not excluded the way the music is scales
		// with it.
		AudioListener.volume = sfxVolume;
	}
	
	public void ChangeMusicVolume(float newValue)
	{
		musicVolume = newValue;
		musicAudioSource.volume = musicVolume;
	}
	
	/// <summary>
	/// Changes only what is heard; musicVolume and the saved preference stay as they were.
	/// </summary>
	public void ChangeMusicVolumeTemporary(float newValue)
	{
		musicAudioSource.volume = newValue;
	}
	
	public void ChangeSfxVolumeTemporary(float newValue)
	{
		AudioListener.volume = newValue;
	}
	
	// return music volume
	public float GetMusicVolume()
	{
		// Reads the source directly, so during a fade it returns the current faded level.
		return musicAudioSource.volume;
	}
	
	public void StartMusic()
	{
		musicAudioSource.Play();
	}
	
	public void StopMusic()
	{
		musicAudioSource.Stop();
	}
	
}
