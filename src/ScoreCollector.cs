/*
 * Tracks kills and lap times for a race by reacting to notifications whose names match its public
 * handlers. A coroutine counts up the current lap. Each finished lap or track stops it and keeps
 * the lowest time as the best lap.
 */
using UnityEngine;
using System.Collections;

public class ScoreCollector : MonoBehaviour {

	public int kills;
	
	public float currentTrackTime;
	
	public float bestLapTime;
	public float currentLapTime;
	
	public UILabel killLabel;
	public UILabel scoreLabel;
	
	public UILabel bonusLabel;
	public UILabel totalLabel;
	
	bool isShuttingDown;
	
	// Use this for initialization
	void Start () 
	{
		NotificationCenter.DefaultCenter.AddObserver (this, "PlayerRestart");
		NotificationCenter.DefaultCenter.AddObserver (this, "BotKilled");
		NotificationCenter.DefaultCenter.AddObserver (this, "RaceStarted");
		NotificationCenter.DefaultCenter.AddObserver (this, "TrackFinished");
		NotificationCenter.DefaultCenter.AddObserver (this, "LapFinished");
		
		ResetValues();
	}
	
	// Handle shutting down the application
	void OnApplicationQuit ()
	{
		// Marks shutdown so that OnDestroy, which follows during quit, does not unregister a
		// second time.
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
		// The center may already be gone during teardown.
		if ( !NotificationCenter.DefaultCenter )
			return;
		NotificationCenter.DefaultCenter.RemoveObserver (this, "PlayerRestart");
		NotificationCenter.DefaultCenter.RemoveObserver (this, "BotKilled");
		NotificationCenter.DefaultCenter.RemoveObserver (this, "RaceStarted");
		NotificationCenter.DefaultCenter.RemoveObserver (this, "TrackFinished");
		NotificationCenter.DefaultCenter.RemoveObserver (this, "LapFinished");
	}
	
	void ResetValues()
	{
		kills = 0;
		
		currentTrackTime = 0f;
		
		// Infinity guarantees that the first finished lap becomes the best.
		bestLapTime = Mathf.Infinity;
		currentLapTime = 0f;
	}
	
	void Update()
	{
	}
	
	public void PlayerRestart()
	{	
	}
	
	public void BotKilled()
	{
		kills ++;
	}
	
	public void RaceStarted()
	{
		ResetValues();
		// Stopping first keeps a single timer running. Stopping by name works because the timer is
		// also started by name.
		StopCoroutine("TrackLapTime");
		StartCoroutine("TrackLapTime");
	}
	
	public void TrackFinished()
	{
		ProcessLapTimeResults();
	}
	
	public void LapFinished()
	{
		ProcessLapTimeResults();
		StopCoroutine("TrackLapTime");
		StartCoroutine("TrackLapTime");
	}
	
	
	IEnumerator TrackLapTime()
	{
		// The reset happens when the coroutine starts. After that it adds each frame's delta until
		// it is stopped.
		currentLapTime = 0f;
		
		while (true)
		{
		currentLapTime += Time.deltaTime;
		
		yield return null;
		}
	}
	
	void ProcessLapTimeResults()
	{
		StopCoroutine("TrackLapTime");
		
		// Laps of 62.4 s and then 58.1 s leave bestLapTime at 58.1.
		if (currentLapTime < bestLapTime)
		{
			bestLapTime = currentLapTime;
		}
	}
}
