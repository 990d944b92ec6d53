/*
 * Sets up the menu scene: it keeps the screen awake, starts music through SoundOptions, hooks the
 * GameScreensController play event and subscribes to two ad notifications. Either notification
 * runs the first-run check, which shows the naming screen at most once. The first Update after
 * time has passed reports the scene as loaded, and pressing play loads the race level after a
 * delay.
 */
using UnityEngine;
using System.Collections;
public class MainMenuController : MonoBehaviour
{
	public TweenPosition[] elements;
	public TweenPosition loadingTween;
	public SoundOptions soundOptions;
	public PlayersName playersName;
		
	private GameScreensController gameScreens;
	private bool isShuttingDown;
	private bool isNamingScreenRunning;
	private bool isFirstTimeRun;
	private bool isStarted;

	public GameObject MenuItems;
	public GameObject Loading;
	
	
	
	void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Invoke and WaitForSeconds below run on scaled time, so they would never fire if the time
		// scale were left at zero.
		Time.timeScale = 1;
		
		gameScreens = (GameScreensController)MonoBehaviour.FindObjectOfType(typeof(GameScreensController));
		if (gameScreens) {
			gameScreens.playButtonPressed += PlayButtonPressed;
		}
		
		// We need this to control level music
		soundOptions = (SoundOptions)MonoBehaviour.FindObjectOfType(typeof(SoundOptions));
		if (soundOptions != null) {
			soundOptions.ResetVolumes();
			soundOptions.StartMusic();
		}
		
		NotificationCenter.DefaultCenter.AddObserver(this, "userClosedAdsInMainMenu");
		NotificationCenter.DefaultCenter.AddObserver(this, "noMoreAdsWillBeShownInMainMenu");
		
		string firstCarKey = "InCollectionCar1";
		// Marks the first car as in the collection on every start, even if prefs were cleared.
		PlayerPrefs.SetString(firstCarKey, "True");
	}

	void OnApplicationQuit() 
	{
		isShuttingDown = true;
		RemoveNotificationEventObservers();
	}

	void OnDestroy()
	{
		// On quit, OnApplicationQuit has already removed the observers, so this skips a second
		// removal during teardown.
		if (!isShuttingDown) 
		{
			RemoveNotificationEventObservers();
		}
	}

	void RemoveNotificationEventObservers()
	{
		// Unity's bool check on the center returns early if it has already been destroyed.
		if (!NotificationCenter.DefaultCenter) return;
		NotificationCenter.DefaultCenter.RemoveObserver(this, "userClosedAdsInMainMenu");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "noMoreAdsWillBeShownInMainMenu");
	}

	public void userClosedAdsInMainMenu()
	{
		Debug.Log("noMoreAdsWillBeShownInMainMenu received");
		CheckFirstTimeRun();
	}
	
	public void noMoreAdsWillBeShownInMainMenu()
	{
		Debug.Log("noMoreAdsWillBeShownInMainMenu received");
		CheckFirstTimeRun();
	}
	
	void CheckFirstTimeRun()
	{
		// Check if it is the first time the game run
		int runCount = PlayerPrefs.GetInt("FirstTimeRun", 1);
		// A missing key reads as 1, so a fresh install counts as a first run, and storing 0 sends
		// later runs to the else branch. Both ad notifications can arrive, and
		// isNamingScreenRunning keeps the second one from reopening the screen.
		if (runCount == 1 && !isNamingScreenRunning) {
			isFirstTimeRun = true;
			
			PlayerPrefs.SetInt("FirstTimeRun", 0);
			
			if (gameScreens) {
				gameScreens.ShowNamingScreen();
			}
			
			if (playersName) {
				playersName.SelectInputControlls();
			}

			isNamingScreenRunning = true;
		}
		else {
			isFirstTimeRun = false;
		}
	}

	// Inner Elements -------------------------

	public void TutorQuitButtonPressed(){
		if (gameScreens) {
			
			gameScreens.HideTutorial();
		}
		
	}


	// Event Handlers --------------------------

	void OnDisable()
	{
		if (gameScreens) {
			gameScreens.playButtonPressed -= PlayButtonPressed;
		}
	}

	void Update()
	{
		// LevelLoaded runs once, on the first Update where time since load is above zero.
		// isStarted blocks any repeat.
		if (Time.timeSinceLevelLoad > 0 && !isStarted) {
			isStarted = true;
			LevelLoaded();
		}

	}
	
	private void LevelLoaded()
	{
		
		if (gameScreens != null) {
			gameScreens.MainMenuSceneLoaded();
			
		}
		
		
		
	}
	
	public void PlayButtonPressed()
	{	
		Loading.SetActive(true);
		// The 2 second delay lets the Loading object appear before the blocking LoadLevel call. It
		// uses scaled time, so it needs a time scale above zero.
		Invoke("StartLevel",2f);
		
	}

	void StartLevel()
	{
		Application.LoadLevel("Asphalt2");
	}
	
	
	IEnumerator LoadingScreenScenario()
	{		
		if (soundOptions != null) {
			soundOptions.ScenesTransactionStarted();
		}

		// Hide menu buttons
		HideButtons();
			
		// Wait a bit
		yield return new WaitForSeconds(0.5f);

		// Animate level image
		loadingTween.enabled = true;
		loadingTween.Play(true);

		// Wait again 
		yield return new WaitForSeconds(0.5f);
		
		LoadingScreen.ShowWindow();
		
		
		Application.LoadLevel("Asphalt2");
	}

	public void HideButtons()
	{
		foreach(TweenPosition element in this.elements)
		{
			element.Play(false);
		}
	}
}
