/*
 * Decides, once a scene transition finishes, whether to show the tutorial before the countdown
 * starts. A PlayerPrefs value marks the first run, and the countdown starts in both branches. The
 * tutorial's quit button hides the tutorial and also starts the countdown.
 */
using UnityEngine;

public class GameTutorial : MonoBehaviour
{
	public GameScreensController		gameScreens;
	public GameFlowController			gameController;

	private bool						isShuttingDown = false;
	
	private bool						isFirstTimeTutorRun;

	void OnEnable()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "ScenesTransactionFinished");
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
		
		NotificationCenter.DefaultCenter.RemoveObserver(this, "ScenesTransactionFinished");
	}

	public void ScenesTransactionFinished()
	{
		CheckFirstTimeTutorRun();	
	}

	private void CheckFirstTimeTutorRun()
	{
		// The key defaults to 1 when it is absent, so a fresh install counts as the first run;
		// writing 0 sends every later run to the else branch.
		int tutorRunCounter = PlayerPrefs.GetInt("FirstTimeTutorRun", 1);
		
		if (tutorRunCounter == 1)
		{
			isFirstTimeTutorRun = true;
			PlayerPrefs.SetInt("FirstTimeTutorRun", 0);
			
			gameScreens.ShowTutorial();
			gameController.StartCountDown();
			
		}
		else
		{
			isFirstTimeTutorRun = false;
			
			gameScreens.HideTutorial();
			gameController.StartCountDown();
		}
	}
	
	/// <summary>
	/// Called by name through SendMessage, as TutorialScreen.QuitButtonPressed does, so the method
	/// name must stay as it is.
	/// </summary>
	public void TutorQuitButtonPressed()
	{
		gameScreens.HideTutorial();
		
		gameController.StartCountDown();
	}
}
