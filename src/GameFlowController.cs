/*
 * Drives one race from scene load to result. Update posts a level-loaded notification once and
 * keeps the place label in step with the player's car. StartCountDown tells every car under
 * carsContainer that the countdown began and lowers the music, then a coroutine shows 3, 2, 1, GO
 * with sounds; on GO it tells the cars the countdown finished and raises the music. Finish-line
 * hits count laps, and after the last lap they save progress, play a place sound and show the
 * result screen. Pause, retry, menu and loading paths switch screens through GameScreensController
 * and change the time scale and temporary volumes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using KGFUtils.Settings;
using UnityEngine;

public class GameFlowController : MonoBehaviour
{
    /// <summary>
    /// Parent of every race car. GetCars and the SendMessage broadcasts search its children and
    /// skip the container's own transform.
    /// </summary>
    public GameObject carsContainer;

    public UILabel placeLabel;
    public UILabel lapLabel;
    public UILabel resultLabel;

    public UILabel countDownLabel;

    public TweenAlpha countDownLabelFade;
    public TweenScale countDownLabelScale;

    /// <summary>
    /// Laps per race. A finish-line hit completes the race only once the car's currentLap has
    /// reached laps + 1.
    /// </summary>
    public int laps = 2;
    public float musicVolumeBeforeStart = 0.25f;
    public float musicVolumeAfterStart = 0.65f;

    private SimpleVehicle playerVehicle;
    private CarHealth playerHealth;
    private List<SimpleVehicle> cars;

    public AudioClip startSound;
    public AudioClip oneSound;
    public AudioClip twoSound;
    public AudioClip threeSound;
    public AudioClip firstPlaceSound;
    public AudioClip secondPlaceSound;
    public AudioClip thirdPlaceSound;
    public AudioClip congratsSound;
    public AudioClip levelTrackSound;
    public AudioSource delayedSoundSource;
    public AudioSource countdownSoundSource;

    /// <summary>
    /// Set on the first Update where timeSinceLevelLoad is above zero, so LevelLoaded posts once
    /// for this component.
    /// </summary>
    private bool isStarted = false;

    private SoundOptions soundOptions;
    private GameScreensController gameScreens;

    public ResultScreenPanel resultScreen;
    public GameScreensController screensController;

    /// <summary>
    /// Set on quit, so OnDestroy does not remove the observers a second time.
    /// </summary>
    private bool isShuttingDown = false;
    /// <summary>
    /// False from countdown start until GO. musicVolumeChanged uses it to choose between halved and
    /// full music volume.
    /// </summary>
    private bool afterStart = false;
    private float playerPrevHP;
    private string KillAnimationNotification = "KillAnimationEnded";
    private string GameRestartNotification = "GameRestart";
    private string RaceStartNotification = "RaceStarted";

    public string LevelLoadedNotification = "LevelLoaded";
    public string TrackFinishedNotification = "TrackFinished";
    public string LapFinishedNotification = "LapFinished";

    private void Start()
    {
        // KillProtocol and the pause window lower the time scale. Starting at 1 keeps the race
        // from running slowed or frozen.
        Time.timeScale = 1;
        // Keeps the device screen from dimming during the race.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;


        GetCars();
        StartCoroutine("TrackLevelLoading");
        // These four names match public methods below. RemoveNotificationEventObservers removes
        // the same four, so both lists must change together.
        NotificationCenter.DefaultCenter.AddObserver(this, "musicVolumeChanged");
        NotificationCenter.DefaultCenter.AddObserver(this, "PlayerRespawn");
        NotificationCenter.DefaultCenter.AddObserver(this, "PlayerKilled");
        NotificationCenter.DefaultCenter.AddObserver(this, "ScenesTransactionFinished");

        // Found at runtime, separately from the serialized screensController that
        // DelayedResultScreen uses.
        gameScreens = (GameScreensController) FindObjectOfType(typeof(GameScreensController));
    }

    void OnApplicationQuit()
    {
        isShuttingDown = true;
        RemoveNotificationEventObservers();
    }

    void OnDestroy()
    {
        if (!isShuttingDown)
        {
            RemoveNotificationEventObservers();
        }
    }

    private void RemoveNotificationEventObservers()
    {
        // The implicit Unity object test is false once the center has been destroyed, as can
        // happen during teardown.
        if (!NotificationCenter.DefaultCenter)
        {
            return;
        }

        NotificationCenter.DefaultCenter.RemoveObserver(this, "musicVolumeChanged");
        NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerRespawn");
        NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerKilled");
        NotificationCenter.DefaultCenter.RemoveObserver(this, "ScenesTransactionFinished");
    }

    public void StartCountDown()
    {
        // soundOptions stays null until OnLevelWasLoaded finds it, so every sound path checks it
        // first.
        if (soundOptions != null)
        {
            soundOptions.ResetVolumes();
        }
        CountDownStarted();
        // Stopping by name first means that a restart during a running countdown begins it again,
        // instead of running two at once.
        StopCoroutine("CountDown");
        StartCoroutine("CountDown");
    }

    private IEnumerator CountDown()
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "CountdownStarted");

        afterStart = false;
        countDownLabel.enabled = true;

        // With Terms below 3, the wait before "3" is 8 seconds, otherwise 3 seconds. For example,
        // Terms 0 puts GO 11 seconds after the start, and Terms 3 puts it 6 seconds after.
        int terms = PlayerPrefs.GetInt("Terms", 0);
        if (terms < 3)
        {
            yield return new WaitForSeconds(8);
        }
        else
        {
            yield return new WaitForSeconds(3);
        }
        KickCountDownLabel("3");
        yield return new WaitForSeconds(1.0f);
        KickCountDownLabel("2");
        yield return new WaitForSeconds(1.0f);
        KickCountDownLabel("1");
        yield return new WaitForSeconds(1.0f);
        KickCountDownLabel("GO!");
        // Set before CountDownFinished, so a volume change from then on keeps full music volume.
        afterStart = true;
        CountDownFinished();
        yield return new WaitForSeconds(1.0f);
        countDownLabel.enabled = false;

        yield return null;
    }

    private void KickCountDownLabel(string text)
    {
        // "GO!" sets no clip here. CountDownFinished, called right after, assigns startSound and
        // plays it on the same source.
        if (text == "3")
        {
            countdownSoundSource.clip = threeSound;
        }
        else if (text == "2")
        {
            countdownSoundSource.clip = twoSound;
        }
        else if (text == "1")
        {
            countdownSoundSource.clip = oneSound;
        }

        countdownSoundSource.Play();

        countDownLabel.text = text;
        // Resetting before Play restarts both tweens from their beginning for each new label text.
        countDownLabelFade.Reset();
        countDownLabelFade.Play(true);
        countDownLabelScale.Reset();
        countDownLabelScale.Play(true);
    }

    private void GetCars()
    {
        cars = new List<SimpleVehicle>();
        var vehicles = carsContainer.GetComponentsInChildren<SimpleVehicle>();
        foreach (var car in vehicles)
        {
            cars.Add(car);
            // The last player-controlled car found becomes playerVehicle. UpdatePlayerPlaceLabel
            // and FakeWin dereference it every time.
            if (car.ControlledByPlayer)
            {
                playerVehicle = car;
                playerHealth = car.GetComponent<CarHealth>();
            }
        }
    }

    public void OnUpgradeMenu()
    {
        UnityEngine.Debug.LogError("OnUpgradeMenu");
        StartCoroutine(Load());
    }

    public void ResultScreenRestart()
    {
        OnRestart();
    }

    public void PlayerRespawn()
    {
    }

    public void FadeScreenIn()
    {
    }

    public void FadeScreenOut()
    {
    }
	
    public void PlayerKilled()
    {
        StopCoroutine("KillProtocol");
        // The string form passes 0.55 as the effect length. The stop before it makes a repeated
        // kill restart the effect.
        StartCoroutine("KillProtocol", 0.55f);
    }
	
    private IEnumerator KillProtocol(float effectTime)
    {
        float startTimeScale = 0.1f;
        float timePassed = 0;
		
		
        while (true)
        {
            timePassed += Time.deltaTime;

            // Scale falls linearly. With effectTime 0.55 and startTimeScale 0.1, scale = (0.65 -
            // t) / 0.65, which is 1 at t = 0 and about 0.15 at t = 0.55. Time.deltaTime is itself
            // scaled, so timePassed grows more slowly as the scale drops, which stretches the
            // effect in real time.
            Time.timeScale = (effectTime + startTimeScale - timePassed) / (effectTime + startTimeScale);

            // At the end, the scale returns to 1 and KillAnimationEnded is posted before the loop
            // exits.
            if (timePassed >= effectTime) {
                Time.timeScale = 1;

                NotificationCenter.DefaultCenter.PostNotification(this, KillAnimationNotification);
            }
            if (timePassed >= effectTime)
            {
                break;
            }

            yield return null;
        }
    }
	
    public void OnRestart()
    {
        // Cars are reset first, then the result screen is hidden and the countdown restarted, and
        // GameRestart is posted last.
        RestartLevel();
        lapLabel.text = "1/" + laps;
        if (gameScreens)
        {
            gameScreens.HideResultScreen();
        }
        StartCountDown();
        NotificationCenter.DefaultCenter.PostNotification(this, GameRestartNotification);
    }
	
    public void RestartLevel()
    {
        var carComponents = carsContainer.GetComponentsInChildren<Transform>();
        foreach (var carComponent in carComponents)
        {
            // Only children with a rigidbody get the message. DontRequireReceiver avoids errors on
            // objects that have no handler.
            if (carComponent != carsContainer.transform && carComponent.rigidbody != null)
            {
                carComponent.gameObject.SendMessage("LevelRestart", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void CountDownStarted()
    {
        var carComponents = carsContainer.GetComponentsInChildren<Transform>();
        foreach (var carComponent in carComponents)
        {
            if (carComponent != carsContainer.transform && carComponent.rigidbody != null)
            {
                carComponent.gameObject.SendMessage("CountDownStarted", SendMessageOptions.DontRequireReceiver);
            }
        }

        RunMusicBeforeStart();
    }

    public void RunMusicBeforeStart()
    {
        if (soundOptions == null)
        {
            return;
        }

        // Halves the volume that GetMusicVolume returns for the countdown, so 0.8 becomes 0.4.
        soundOptions.ChangeMusicVolumeTemporary(soundOptions.GetMusicVolume()*0.5f);
        soundOptions.StartMusic();
    }
	
    public void RunMusicAfterStart()
    {
        if (soundOptions == null)
        {
            return;
        }

        // Restores the full musicVolume value once the race has started.
        soundOptions.ChangeMusicVolume(soundOptions.musicVolume);
    }
	
    public void musicVolumeChanged()
    {
        // Applies the same before/after-start rule when the music volume setting changes.
        if (!afterStart)
        {
            soundOptions.ChangeMusicVolumeTemporary(soundOptions.GetMusicVolume() * 0.5f);
        } else 
        {
            soundOptions.ChangeMusicVolume(soundOptions.musicVolume);
        }
    }

    public void CountDownFinished()
    {
        var carComponents = carsContainer.GetComponentsInChildren<Transform>();
        foreach (var carComponent in carComponents)
        {
            if (carComponent != carsContainer.transform && carComponent.rigidbody != null)
            {
                carComponent.gameObject.SendMessage("CountDownFinished", SendMessageOptions.DontRequireReceiver);
            }
        }
        countdownSoundSource.clip = startSound;
        countdownSoundSource.Play();
        // Stopped and started by name, so only one tracking loop runs after repeated starts.
        StopCoroutine("TrackPlayerData");
        StartCoroutine("TrackPlayerData");
        RunMusicAfterStart();

        NotificationCenter.DefaultCenter.PostNotification(this, RaceStartNotification);
    }

    private IEnumerator TrackLevelLoading()
    {
        while (Application.isLoadingLevel)
        {
            yield return null;
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        // This is the only place soundOptions is set.
        soundOptions = FindObjectOfType(typeof (SoundOptions)) as SoundOptions;
    }

    void Update()
    {
        // timeSinceLevelLoad is above zero only from the first frame after the load.
        if (Time.timeSinceLevelLoad > 0 && !isStarted)
        {
            isStarted = true;
            LevelLoaded();
        }
        
        UpdatePlayerPlaceLabel();

        // The "y" key finishes the race for the player at their current place. The "g" key skips
        // straight to the countdown-finished steps.
        if (Input.GetKeyDown("y"))
        {
            FakeWin();
        }
        
        if (Input.GetKeyDown("g"))
        {
            CountDownFinished();
        }
    }

    /// <summary>
    /// Starts at 0, so the first place read from the car that differs from it writes the label.
    /// </summary>
    private int currentPlayerPlace = 0;

    public void UpdatePlayerPlaceLabel()
    {
        int newPlayerPlace = playerVehicle.currentPlaceOnTheTrack;
        if (newPlayerPlace != currentPlayerPlace)
        {
            currentPlayerPlace = newPlayerPlace;
            // The total is the fixed text 6, whatever the car count, giving for example "2 / 6".
            placeLabel.text = currentPlayerPlace + " / 6";
        }
    }

    public void LevelLoaded()
    {
        NotificationCenter.DefaultCenter.PostNotification(this, LevelLoadedNotification);
    }
    
    public void ScenesTransactionFinished()
    {
    }

    private IEnumerator SwitchLevelFadeInOutScenario()
    {
        FadeScreenIn();
        // The screen switch happens halfway through the two 0.5-second waits, and the countdown
        // starts after the second wait.
        yield return new WaitForSeconds(0.5f);
        if (gameScreens != null)
        {
            gameScreens.SwitchOnGameScreen();
        }

        yield return new WaitForSeconds(0.5f);
        FadeScreenOut();
        StartCountDown();
    }

    public void FakeWin()
    {
        SimpleVehicle car = playerVehicle;
        UnityEngine.Debug.LogError("FINISH LAB");
        if (car.ControlledByPlayer)
        {
            if (soundOptions != null)
            {
                soundOptions.ChangeSfxVolumeTemporary(0);
                soundOptions.ChangeMusicVolumeTemporary(0.25f);
            }

            NotificationCenter.DefaultCenter.PostNotification(this, TrackFinishedNotification);
            PlayPlaceSound(car.currentPlaceOnTheTrack);

            // Unlike the finish-line path, this path records the win flag but never raises
            // NextRaceNumber.
            if (car.currentPlaceOnTheTrack == 1)
            {
                SetPlayerHasWonLastRace(true);
            }
            else
            {
                SetPlayerHasWonLastRace(false);
            }

            StartCoroutine("DelayedResultScreen", 0.1f);
        }
        car.Finish();
    }

    public void OnFinishColliderCollision(GameObject obj)
    {
        SimpleVehicle car;
        if (obj == null)
        {
            // A null object stands for the player's car.
            car = playerVehicle;
        }
        else
        {
            // The collider object is expected two levels below the car. If that grandparent has no
            // SimpleVehicle, the method returns.
            GameObject carObject = obj.transform.parent.transform.parent.gameObject;
            car = carObject.GetComponent<SimpleVehicle>();
        }
        
        if (car == null)
        {
            return;
        }
        
        // With laps = 2, a hit while currentLap is 1 or 2 only updates the player's lap label, for
        // example "2/2". A hit at currentLap 3 finishes the race.
        if (car.currentLap < laps + 1)
        {
            
            if (car.ControlledByPlayer)
            {
                int games = PlayerPrefs.GetInt("Games", 0);
                PlayerPrefs.SetInt("Games", games + 1);
                NotificationCenter.DefaultCenter.PostNotification(this, LapFinishedNotification);
                lapLabel.text = car.currentLap + "/" + laps;
            }
            return;
        }
        UnityEngine.Debug.LogError("FINISH LAB");
        car.currentLap = 1; //need to repeat finish calculations if misses check sphere zone...
        if (car.ControlledByPlayer)
        {
            if (soundOptions != null)
            {
                soundOptions.ChangeSfxVolumeTemporary(0);
                soundOptions.ChangeMusicVolumeTemporary(0.25f);
            }

            NotificationCenter.DefaultCenter.PostNotification(this, TrackFinishedNotification);
            PlayPlaceSound(car.currentPlaceOnTheTrack);

            if (car.currentPlaceOnTheTrack == 1)
            {
                // Only a first place reached through the finish line raises the next race number.
                GrowNextRaceNumber();
                SetPlayerHasWonLastRace(true);
            }
            else
            {
                SetPlayerHasWonLastRace(false);
            }

            // A 0.1-second delay lets the place sound start before the result screen appears.
            StartCoroutine("DelayedResultScreen", 0.1f);
        }
        car.Finish();
    }

    private IEnumerator DelayedResultScreen(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (screensController != null)
        {
            screensController.ShowResultScreen();
        } else {
            UnityEngine.Debug.LogError("Can't find resultscreen");
        }
        // Runs even when screensController is missing.
        resultScreen.UpdateControlls();
    }

    public void ResultScreenMenuPressed()
    {
        StartCoroutine("LoadingScreenScenario");
    }

    public void ResultScreenRetryPressed()
    {
        if (gameScreens != null)
        {
            gameScreens.ShowRaceUI();
        }
        OnRestart();
    }

    public void ResultScreenNextPressed()
    {
    }

    private void CountGameOverInterval()
    {
        if (!PlayerPrefs.HasKey("rateCounter"))
        {
            PlayerPrefs.SetInt("rateCounter", 1);
        } else {
            int val = PlayerPrefs.GetInt("rateCounter");
            val++;
            PlayerPrefs.SetInt("rateCounter", val);
        }
    }

    public void UpgradesClosePressed()
    {
        StartNextRace();
    }

    public void StartNextRace()
    {
        if (gameScreens != null)
        {
            gameScreens.ShowRaceUI();
        }
        OnRestart();
    }
    
    public void GrowNextRaceNumber()
    {
        // Defaults to 1, so the first win stores 2.
        int race = PlayerPrefs.GetInt("NextRaceNumber", 1);
        PlayerPrefs.SetInt("NextRaceNumber", race+1);
    }

    public void SetPlayerHasWonLastRace(bool hasWon)
    {
        // Stored as 1 for a win and 0 otherwise.
        int hasWonValue = 1;
        if (!hasWon)
        {
            hasWonValue = 0;
        }
        PlayerPrefs.SetInt("PlayerHasWonLastRace", hasWonValue);
    }

    private void ShowPauseMenu()
    {
        if (gameScreens != null)
        {
            // Mutes temporarily and freezes time. PauseContinuePressed undoes both with timeScale
            // 1 and ResetVolumes.
            soundOptions.ChangeMusicVolumeTemporary(0);
            soundOptions.ChangeSfxVolumeTemporary(0);
            Time.timeScale = 0;
            gameScreens.ShowPauseWindow();
        } else {
            UnityEngine.Debug.LogError("Can't find gamescreenscontroller");
        }
    }

    public void PauseContinuePressed()
    {
        if (gameScreens != null)
        {
            Time.timeScale = 1;
            soundOptions.ResetVolumes();
            gameScreens.HidePauseWindow();
        } else {
            UnityEngine.Debug.LogError("Can't find gamescreenscontroller");
        }
    }

    public void PauseMenuPressed()
    {
        StartCoroutine("LoadingScreenScenario");
    }
    
    private IEnumerator LoadingScreenScenario()
    {
        // Restored first because WaitForSeconds uses scaled time. Coming from the pause window at
        // scale 0, the 0.25-second wait would never end.
        Time.timeScale = 1;
        soundOptions.ChangeMusicVolumeTemporary(0);
        soundOptions.ChangeSfxVolumeTemporary(0);
        // Posted while muted and before the loading screen, so listeners can act before the scene
        // changes.
        NotificationCenter.DefaultCenter.PostNotification(this, "GameBeforeSceneChanged");
		
        yield return new WaitForSeconds(0.25f);
		
        if (gameScreens != null)
        {
            gameScreens.ShowLoadingScreen();
        }

		Application.LoadLevel("MainMenu");
        yield return null;
    }

    private void PlayPlaceSound(int currentPlace)
    {
        // Places above 3 play no sound.
        if (currentPlace == 1)
        {
            StartCoroutine("CongratsFirstPlace");
        }
        else if (currentPlace == 2)
        {
            countdownSoundSource.clip = secondPlaceSound;
            countdownSoundSource.Play();
        }
        else if (currentPlace == 3)
        {
            countdownSoundSource.clip = thirdPlaceSound;
            countdownSoundSource.Play();
        }
    }

    private IEnumerator TrackPlayerData()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.3f);
        }
    }

    private IEnumerator CongratsFirstPlace()
    {
        countdownSoundSource.clip = congratsSound;
        countdownSoundSource.Play();
        delayedSoundSource.clip = firstPlaceSound;
        // The first-place voice plays on a separate source 1.2 seconds after the congrats clip
        // starts, so neither cuts the other off.
        delayedSoundSource.PlayDelayed(1.2f);
        yield return null;
    }

    public void OnSFXVolumeChange(float val)
    {
    }

    private IEnumerator Load()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        // The zero-second wait lets a frame pass, so the indicator can appear before the scene
        // loads synchronously.
        Handheld.StartActivityIndicator();
        yield return new WaitForSeconds(0);
        Application.LoadLevel("Asphalt2");
    }
}
