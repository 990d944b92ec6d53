/*
 * Shows a label while the player is frozen and hides it on tap, unfreeze, restart or after a
 * delay. Start hides the label and subscribes to the notifications, and each handler toggles the
 * label through ShowLabel or HideLabel. Observers are removed on quit or destroy, and a flag keeps
 * OnDestroy from repeating the removal done on quit.
 */
using UnityEngine;

public class GameMessages : MonoBehaviour
{
	public UILabel		messageLabel;
	public string		FrozenMessage = "Your Car Has Been Frozen. Tap Quickly to Break";
	public float		messageShowingTime = 2.0f;

	private bool		isShuttingDown = false;

	void Start ()
	{
		// Hidden first so the label is not visible before any freeze has happened.
		HideLabel();

		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerFrozen");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerFrozenTap");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerUnfrozen");
		NotificationCenter.DefaultCenter.AddObserver(this, "GameRestart");
		NotificationCenter.DefaultCenter.AddObserver(this, "PlayerRespawn");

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

		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerFrozen");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerFrozenTap");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerUnfrozen");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "GameRestart");
		NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerRespawn");
	}

	public void PlayerFrozen()
	{
		ShowLabel();
	}
	
	public void PlayerFrozenTap()
	{
		HideLabel();
	}
	
	public void PlayerUnfrozen()
	{
		HideLabel();
	}

	public void GameRestart()
	{
		HideLabel();
	}

	private void ShowLabel()
	{
		NGUITools.SetActive(messageLabel.gameObject, true);
		
		// Hides the label after messageShowingTime seconds (2 by default) even when no tap or
		// unfreeze arrives; Invoke finds HideLabel by its name, so renaming that method breaks the
		// timer.
		Invoke("HideLabel", messageShowingTime);
	}

	private void HideLabel()
	{
		NGUITools.SetActive(messageLabel.gameObject, false);
	}
}
