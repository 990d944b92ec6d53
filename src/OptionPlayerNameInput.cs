/*
 * Shows the saved player name, or PLAYER, upper-cased on each enable. A submitted entry is
 * upper-cased and saved only if it is non-empty.
 */
using UnityEngine;

public class OptionPlayerNameInput : MonoBehaviour {
	
	public UIInput input;
	
	public UILabel label;
	
	void OnEnable ()
	{
		label.text = PlayerPrefs.GetString("PlayerName", "PLAYER").ToUpper();
	}
	
	public void OnSubmit()
	{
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
}
