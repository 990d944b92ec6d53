/*
 * Holds upgradeable car stats. Start loads each level and the coin balance from PlayerPrefs.
 * UpdatePlayerComponents pushes the value for each current level into the player's car components.
 * Each entry's values and costs arrays are indexed by its current level. UpgradeStat and
 * DecreaseCoins change levels and coins only in memory, so SaveStatsToPlayerPrefs must be called
 * to persist them. UpdatePlayerComponents relies on GetParamsComponents having found the object
 * named PlayerCarBasic.
 */
using System;
using UnityEngine;

public class PlayerStats : MonoBehaviour {

	[Serializable]
	public class StatsEntry
	{
		[SerializeField]
		public StatsNames statName;
		[SerializeField]
		public int currentLevel;
		[SerializeField]
		public float[] values;
		[SerializeField]
		public float[] costs;
		[SerializeField]
		public UILabel levelLabel;
		[SerializeField]
		public UILabel valueLabel;
		[SerializeField]
		public UILabel costLabel;
		[SerializeField]
		public string valueSign;
	}

	public StatsEntry[] Entries;
	
	ManualNitro 	playerNitro;
	SimpleVehicle 	playerVehicle;
	CarHealth		playerHealth;
	MachineGun[]	playerMashineGuns;
	
	public int		CurrentCoinsNumber;
	public int		StartCoinsNumber = 100;
	
	string statPrefsCoinsName = "playerCoins";
	
	/// <summary>
	/// Level keys are this prefix plus the enum name, so Armor is stored under playersLevelArmor
	/// with a default of 0.
	/// </summary>
	string statPrefsPrefix ="playersLevel";
	
	// Use this for initialization
	void Start () 
	{
		LoadStatsFromPlayerPrefs();
		
		UpdateVisualComponents();
		
		GetParamsComponents();
	}
	
	void GetParamsComponents()
	{
		GameObject player =	GameObject.Find("PlayerCarBasic");
			
		// Without the car, the component fields stay null.
		if (player == null)
		{
			return;
		}
		
		playerHealth = 	player.GetComponent<CarHealth>();
		playerNitro = 	player.GetComponent<ManualNitro>();
		playerVehicle = player.GetComponent<SimpleVehicle>();
		
		playerMashineGuns = player.GetComponentsInChildren<MachineGun>();
	}
	
	void LoadStatsFromPlayerPrefs()
	{
		for (int i = 0; i < Entries.Length; i ++)
		{
			Entries[i].currentLevel = LoadStatLevel(Entries[i].statName.ToString());
		}
		
		// On a first run with no saved coins, the balance starts at StartCoinsNumber.
		CurrentCoinsNumber = PlayerPrefs.GetInt(statPrefsCoinsName, StartCoinsNumber);
	}
	
	public void SaveStatsToPlayerPrefs()
	{
		for (int i = 0; i < Entries.Length; i ++)
		{
			SaveStatLevel(Entries[i].statName.ToString(), Entries[i].currentLevel);
		}
		
		PlayerPrefs.SetInt(statPrefsCoinsName, CurrentCoinsNumber);
	}
	
	int LoadStatLevel(string statName)
	{
		return PlayerPrefs.GetInt(statPrefsPrefix + statName, 0);
	}
	
	void SaveStatLevel(string statName, int currentLevel)
	{
		PlayerPrefs.SetInt(statPrefsPrefix + statName, currentLevel);
	}
	
	void SetNewLevelForStat(StatsNames statName, int currentLevel)
	{
		for (int i = 0; i < Entries.Length; i ++)
		{
			if (Entries[i].statName == statName)
			{
				Entries[i].currentLevel = currentLevel;
				SaveStatLevel(Entries[i].statName.ToString(), Entries[i].currentLevel);
			}
		}
	}
	
	public bool isStatHasMaximumLevel(StatsNames statName)
	{
		for (int i = 0; i < Entries.Length; i ++)
		{
			if(Entries[i].statName == statName)
			{
				// With four values the highest level is 3, so level 3 or above counts as maximum.
				if (Entries[i].currentLevel >= (Entries[i].values.Length - 1))
				{
					return true;
				}
				else 
				{
					return false;
				}
			}
			
		}
		
		// A stat with no entry is reported as already at maximum.
		return true;
	}
	
	public int GetCurrentLevelForStat(StatsNames statName)
	{
		for (int i = 0; i < Entries.Length; i ++)
		{
			if(Entries[i].statName == statName)
			{
				return Entries[i].currentLevel;
			}
			
		}
	
		return -1;
	}
	
	public float GetCostForStatLevel(StatsNames statName, int levelValue)
	{
		for (int i = 0; i < Entries.Length; i ++)
		{
			if(Entries[i].statName == statName)
			{
				// Levels past the cost table, and stats with no entry, give -1.
				if (levelValue >= Entries[i].costs.Length)
				{
					return -1f;
				}
				
				return Entries[i].costs[levelValue];
			}
			
		}
		
		return -1f;
	}
	
	public void UpdateVisualComponents()
	{
	}
	
	public void UpdatePlayerComponents()
	{
		for (int i = 0; i < Entries.Length; i ++)
		{
			if (Entries[i].statName == StatsNames.Armor)
			{
				playerHealth.DAMAGE_DEFLECTION_PERSENT = Entries[i].values[Entries[i].currentLevel];
			}
			
			if (Entries[i].statName == StatsNames.Engine)
			{
				playerVehicle.fakeMaxSpeed = Entries[i].values[Entries[i].currentLevel];
			}
			
			if (Entries[i].statName == StatsNames.Guns)
			{
				if (playerMashineGuns != null)
				{
					for (int j = 0; j < playerMashineGuns.Length; j ++)
					{
						playerMashineGuns[j].DAMAGE_PERSENT = Entries[i].values[Entries[i].currentLevel];
					}
				}
				else
				{
					Debug.LogError("Player does not have any machine gun");
				}
			}
			
			if (Entries[i].statName == StatsNames.Nitro)
			{
				playerNitro.useTime = Entries[i].values[Entries[i].currentLevel];
			}
			
		}
	}
	
	public void UpgradeStat(StatsNames statName)
	{
		for (int i = 0; i < Entries.Length; i ++)
		{
			if (Entries[i].statName == statName)
			{
				// No change once the level reaches costs.Length - 1.
				if (Entries[i].currentLevel >= Entries[i].costs.Length - 1)
				{
					return;
				}
				
				// The level is raised before the cost lookup, so the price charged is the new
				// level's. At level 0 with costs {0, 50, 120}, the stat moves to 1 and costs 50. A
				// float cost of 49.9 charges 49. Coins are not checked beforehand.
				Entries[i].currentLevel ++;
				
				int cost = (int) Entries[i].costs[Entries[i].currentLevel];
				DecreaseCoins(cost);
			}
		}
	}
	
	public void DecreaseCoins(int _coins)
	{
		CurrentCoinsNumber -= _coins;
		
		// The balance floors at zero, so 30 coins minus a cost of 50 leaves 0.
		if (CurrentCoinsNumber < 0)
		{
			CurrentCoinsNumber = 0;
		
		}
	}
}
