/*
 * Switches the game's screens by turning NGUI panels on and off, and swaps the UI and menu cameras
 * while freezing or restoring game time. Other objects reach it in three ways: public Show/Hide
 * calls, the playButtonPressed event, and five NotificationCenter names that match public methods
 * of the same name here. It registers for those names in Start. It unregisters them on destroy,
 * except during application quit. Delayed actions such as opening the store or the tutorial go
 * through Invoke, which runs on scaled time.
 */
using UnityEngine;

public class GameScreensController : MonoBehaviour {
	private Camera gameCamera;
	public Camera gameUICamera;
	public Camera menuCamera;
	
	public GameObject settingGO; 
	public GameObject resultsGO;
	public GameObject storeGO;
	public GameObject storeCoinsWarningWindowGO;
	public GameObject coinsWindowGO;
	public GameObject mainMenuGO;
	public GameObject godModeScreenGO;
	public GameObject pauseScreenGO;
	public GameObject loadingScreenGO;

	public GameObject gameUIGO;
	public GameObject tutorGO;
	public GameObject namingGO;
	
	public GameObject fadeGO;
	public GameObject blackOutGO;
	
	/// <summary>
	/// Set in OnApplicationQuit so that OnDestroy skips unregistering while the application is
	/// closing.
	/// </summary>
	bool isShuttingDown;
	public GameObject PlayBtn;
	public delegate void playButtonEventHandler();
	public event playButtonEventHandler playButtonPressed;

	void Awake() {	
		
	}
	
	// Use this for initialization
	void Start () {
		// Each notification name equals a public method name on this component, such as
		// LevelLoaded and ShowWaitingScreen.
		NotificationCenter.DefaultCenter.AddObserver(this, "LevelLoaded");	
		NotificationCenter.DefaultCenter.AddObserver(this, "ShowWaitingScreen");	
		NotificationCenter.DefaultCenter.AddObserver(this, "HideWaitingScreen");	
		
		NotificationCenter.DefaultCenter.AddObserver(this, "ShowWaitingIndicator");	
		NotificationCenter.DefaultCenter.AddObserver(this, "HideWaitingIndicator");	
	}

	void OpenStore () {
		// The scene loads 1.2 s later on scaled time, so it will not fire while EnableMenuCamera
		// has Time.timeScale at 0.
		Invoke("Store", 1.2f);
	}
	
	void Store () {
		Application.LoadLevel("Store");
	}

	private void OnApplicationQuit() {
		isShuttingDown = true;
		RemoveNotificationEventObservers();
	}

	private void OnDestroy() {
		if (!isShuttingDown) {
			RemoveNotificationEventObservers();
		}	
	}

	void Rate () {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.racegame");
	}

	private void RemoveNotificationEventObservers() {
		// Returns early when the center is already gone, so removal during teardown does not touch
		// a missing object.
		if (!NotificationCenter.DefaultCenter) {
			return;
		}	
		
		NotificationCenter.DefaultCenter.RemoveObserver(this, "LevelLoaded");	
		NotificationCenter.DefaultCenter.RemoveObserver(this, "ShowWaitingScreen");	
		NotificationCenter.DefaultCenter.RemoveObserver(this, "HideWaitingScreen");	
		
		NotificationCenter.DefaultCenter.RemoveObserver(this, "ShowWaitingIndicator");	
		NotificationCenter.DefaultCenter.RemoveObserver(this, "HideWaitingIndicator");	
		
	}
	
	
	public void ShowNamingScreen() {
		Debug.LogWarning("ShowNamingScreen");
		NGUITools.SetActive(namingGO, true);
		// DontRequireReceiver avoids an error when no component on namingGO defines Activate.
		namingGO.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
	}
	
	public void HideNamingScreen() {
		NGUITools.SetActive(namingGO, false);
	}
	
	public void MainMenuSceneLoaded() {
	}


	void EnableFadeScreenTransparent() {
		if (fadeGO != null) {	
			NGUITools.SetActive(fadeGO, true);
			TweenAlpha a = fadeGO.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			
			// The fade object is shown but its alpha tween is switched off, so it stays at its
			// current alpha instead of animating.
			a.enabled = false;
		}
	}
	

	void DisableFadeScreen() {
		if (fadeGO != null) {	
			NGUITools.SetActive(fadeGO, false);
		}
	}
	
	
	/** Launched screen for a long processes like start the race. */
	public void ShowWaitingScreen() {
		NGUITools.SetActive(blackOutGO, true);
	}
	
	public void HideWaitingScreen() {
		NGUITools.SetActive(blackOutGO, false);
	}
	

	public void ShowWaitingIndicator() {
	}
	

	public void HideWaitingIndicator() {
	}
	
	
	
	
	public void LevelLoaded() {
		// Looks the camera up by the object name "Camera" after each scene load; if none is found,
		// gameCamera keeps its previous value.
		GameObject CameraGO = GameObject.Find("Camera");
		if (CameraGO  != null) {
			gameCamera = CameraGO.GetComponent<Camera>();
		}
	}
	
	
	public void MMPlayButtonPressed() {
		
		// The null check skips the call when nobody has subscribed, which would otherwise throw.
		if (playButtonPressed != null) {
			
			playButtonPressed();
		}
	}
	
	
	public void ShowLoadingScreen() {
	}
	
	public void HideLoadingScreen() {
	}
	
	
	public void SwitchOnGameScreen() {
		
	}
	
	
	public void ShowPauseWindow() {
		NGUITools.SetActive(pauseScreenGO, true);
	}
	
	public void HidePauseWindow() {
		NGUITools.SetActive(pauseScreenGO, false);	
	}

	public void ShowMenu() {
		ShowOptionsScreen();
	}
	
	
	public void HideMenu() {
		// Restores time scale 1 and the game UI camera before the options panel is hidden.
		DisableMenuCamera();
		
		HideOptionsScreen();
	}
	
	public void ShowTutorial () {
		// The tutorial only opens in the MainMenu scene, after a 1.2 s Invoke delay.
		if (Application.loadedLevelName == "MainMenu") {
			
			Invoke("OpenHelp", 1.2f);
		}
	}

	void OpenHelp () {
		tutorGO.SetActive(true);
	}

	
	public void HideTutorial () {
		if (Application.loadedLevelName == "MainMenu") {
			
			tutorGO.SetActive(false);
			PlayBtn.GetComponent<MybuttonTween>().ApearBtn();
		}
	}
	
	
	private void EnableMenuCamera() {
		// A time scale of 0 freezes scaled-time gameplay and Invoke timers while the menu camera
		// renders.
		Time.timeScale = 0;
		gameUICamera.enabled = false;
		menuCamera.enabled = true;
	}
	
	private void DisableMenuCamera() {
		Time.timeScale = 1;
		gameUICamera.enabled = true;
		menuCamera.enabled = false;
	}

	
	public void ShowOtionsPressed() {
		ShowOptionsScreen();
	}
	
	
	public void CloseOptionsScreenPressed() {
		HideOptionsScreen();	
	}
	
	
	
	public void ShowOptionsScreen() {
		// Activates the settings panel only when NGUITools reports it inactive, so repeated calls
		// do nothing.
		if (NGUITools.GetActive(settingGO) == false) {
			settingGO.SetActive(true);
		}
	}
	
	
	public void HideOptionsScreen() {
		settingGO.SetActive(false);
	}	
	
	
	public void	ShowResultScreen() {
		resultsGO.SetActive(true);
		// The race HUD is hidden while results are shown; ShowRaceUI brings it back.
		gameUIGO.SetActive(false);
	}
	
	public void HideResultScreen() {
		// Unfreezes time and swaps back to the game UI camera before the results panel is hidden.
		DisableMenuCamera();
		resultsGO.SetActive(false);
	}
	
	
	public void	ShowRaceUI() {
		gameUIGO.SetActive(true);
	}

}
