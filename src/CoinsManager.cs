/*
 * Keeps a persistent coin count in PlayerPrefs. It loads the count in Start, and each UpdateCoins
 * call adds one coin, saves it, updates the label and unlocks coin-count achievements.
 */
using UnityEngine;

public class CoinsManager : MonoBehaviour
{
	private void Start()
	{
		this.coins = PlayerPrefs.GetInt("Coins", 0);
	}

	private void Update()
	{
	}

	public void UpdateCoins()
	{
		this.coins++;
		PlayerPrefs.SetInt("Coins", this.coins);
		this.CoinsLabel.text = string.Empty + this.coins;
		// Thresholds are checked from highest to lowest in an else-if chain, so at most one
		// achievement unlocks per coin. If a saved count is already past several thresholds, they
		// unlock on successive calls.
		if (this.coins >= 5000 && PlayerPrefs.GetInt("Ach5", 0) == 0)
		{
			PlayerPrefs.SetInt("Ach5", 1);
			PlayerPrefs.SetInt("Achievement5", 1);
		}
		else if (this.coins >= 1000 && PlayerPrefs.GetInt("Ach4", 0) == 0)
		{
			PlayerPrefs.SetInt("Ach4", 1);
			PlayerPrefs.SetInt("Achievement4", 1);
		}
		else if (this.coins >= 500 && PlayerPrefs.GetInt("Ach3", 0) == 0)
		{
			PlayerPrefs.SetInt("Ach3", 1);
			PlayerPrefs.SetInt("Achievement3", 1);
		}
		else if (this.coins >= 100 && PlayerPrefs.GetInt("Ach2", 0) == 0)
		{
			Debug.Log("Submit Achievement 2");
			PlayerPrefs.SetInt("Ach2", 1);
			PlayerPrefs.SetInt("Achievement2", 1);
		}
		else if (this.coins >= 50 && PlayerPrefs.GetInt("Ach1", 0) == 0)
		{
			Debug.Log("Posting first achievement");
			PlayerPrefs.SetInt("Ach1", 1);
			PlayerPrefs.SetInt("Achievement1", 1);
		}
		// The leaderboard value is the running coin total, rewritten on every call.
		PlayerPrefs.SetInt("LeaderBoardScores", this.coins);
	}

	public UILabel CoinsLabel;

	private int coins;
}
