/*
 * Plays a fade-in and a fade-out tween when the notification center posts PlayerKilled. It
 * registers as an observer in Start and unregisters on quit or destroy.
 */
using UnityEngine;

public class CrashScreen : MonoBehaviour
{
	public TweenAlpha	tweenFadeIn;
	public TweenAlpha	tweenFadeOut;

	/// <summary>
	/// Set on application quit, so the OnDestroy that Unity runs during shutdown does not
	/// unregister a second time.
	/// </summary>
	private bool		isShuttingDown = false;

	void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerKilled");
		NotificationCenter.DefaultCenter.AddObserver(this, "GameRestart");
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
		// Skips removal when the center object no longer passes Unity's existence check.
		if (!NotificationCenter.DefaultCenter)
			return;
		
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerKilled");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "GameRestart");
	}

	private void PlayerKilled()
	{
		// Reset before Play restarts each tween from its beginning, so a later death replays the
		// full fade.
		tweenFadeIn.Reset();
		tweenFadeIn.Play(true);
		
		tweenFadeOut.Reset();
		tweenFadeOut.Play(true);
	} 
}
