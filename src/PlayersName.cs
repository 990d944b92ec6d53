/*
 * Takes the player's name on the naming screen. A submitted entry is upper-cased into the label
 * and saved under the PlayerName key only when non-empty. The OK button asks the screens
 * controller to hide the naming screen.
 */
using UnityEngine;

public class PlayersName : MonoBehaviour {

	public UIInput input;
	
	public UILabel label;
	
	public GameScreensController screensController;
	
	public void Activate()
	{
		if (label != null)
		{
			
		}
	}
	
	public void OnSubmit()
	{
		Debug.LogError("Input text "  + input.text.ToUpper());
		label.text = input.text.ToUpper();
		
		if (label.text != null && label.text.Length > 0)
		{
			SavePlayersName(label.text);
		}
	}
	
	void SavePlayersName(string name)
	{
		PlayerPrefs.SetString("PlayerName", name);
	}
	
	public void OnOKButton()
	{
		screensController.HideNamingScreen();
	}
	
	public void SelectInputControlls()
	{
		input.selected = true;
	}
}
