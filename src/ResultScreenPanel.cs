/*
 * Fills the race results panel from the vehicles in the scene's TrackData. Each vehicle's nickname
 * goes into the entry for its place. The vehicle with showSpeed set counts as the player. Win
 * elements appear when the player is first, or when no player is found (place 0). Otherwise lose
 * elements appear with a worded place, and the lose count in PlayerPrefs is raised for rating
 * prompts. UpdateControlls runs the whole sequence and needs the TrackData found in Awake.
 */
using UnityEngine;

public class ResultScreenPanel : MonoBehaviour {
	
	public UIButton continueButton;
	public UISprite continueSymbol;
	
	public Color commonColor;
	public Color firstPlace;
	public Color playerColor;
	
	
	[System.Serializable]	
	public class ResultRecord {
		[SerializeField]
		public UILabel number;
		[SerializeField]
		public UILabel name;
	}
	
	
	/// <summary>
	/// Indexed by finishing place minus one, so it needs at least as many entries as there are
	/// vehicles.
	/// </summary>
	public ResultRecord[] Entries;
	public GameObject[] WinElements;
	public GameObject[] LoseElements;
	public UILabel LoseLabelToAddPlace;
	
	
	private TrackData trackData;
	
	public string LoseHeaderText = "YOU PLACED ";
	public UILabel WinLabelToAddRaceNumber;
	public string WinHeaderText = "PREPARE FOR FASTER CARS IN RACE ";
	public float normalScale = 8;
	public float playerScale = 10;
	/// <summary>
	/// Ten words; ShowLoseElements clamps the place to this length.
	/// </summary>
	string[] placeWords = {"FIRST", "SECOND", "THIRD", "FOURTH", "FIFTH", "SIXTH", "SEVENTH", "EIGHTH", "NINTH", "TENTH"};
	
	// Use this for initialization
	void Awake () {
		trackData = FindObjectOfType(typeof(TrackData)) as TrackData;
	
		if (trackData == null) {
			Debug.LogError(" = = = = = = = = = = = = Can't find TrackData = = = = = = = = = = = = = ");
		}
	}

	public void UpdateControlls()  {
		Debug.LogError(" ResultScreen UpdateControlls ");
		if (trackData == null) {
			Debug.LogError(" = = = = = = = = = = = = Can't find TrackData = = = = = = = = = = = = = ");
			return;
		} 
		
		int playerPlace = 0;
		
		foreach (SimpleVehicle sv in trackData.vehicles) {
			
			int place = sv.currentPlaceOnTheTrack; 

			// currentPlaceOnTheTrack is 1-based: place 1 writes Entries[0].
			UILabel nameLabel = Entries[place - 1].name;
			UILabel numberLabel = Entries[place - 1].number;
			
				nameLabel.text = sv.nickName;
			if (sv.showSpeed) {
				playerPlace = place;
			}
					
			if (place > 1) {
					nameLabel.color = commonColor;	
					numberLabel.color = commonColor;	
		
				if (sv.showSpeed) {
					nameLabel.color = playerColor;	
					numberLabel.color = playerColor;	
				} else {
					
					nameLabel.color = commonColor;	
					numberLabel.color = commonColor;	
				}	
			}
		}

		Debug.Log("Player Place : " + playerPlace);
		
		// Place 0 means no vehicle had showSpeed set, and it falls through to the win branch along
		// with first place.
		if (playerPlace > 1) {
			
			ShowLoseElements(playerPlace);
			
		} else {
			ShowWinElements();
		}
	}
	
	
	void ShowLoseElements (int playersPlace) {
		
		if (playersPlace > placeWords.GetLength(0)) {
			// A place above ten is clamped, so place 12 shows "TENTH".
			playersPlace = placeWords.GetLength(0);
		}
		
		foreach (GameObject item in LoseElements) {
			
			NGUITools.SetActive(item, true);	
		}
		
		foreach (GameObject item in WinElements) {
			
			NGUITools.SetActive(item, false);	
		}
			
		
		
		// Example: place 3 gives "YOU PLACED " + placeWords[2] = "YOU PLACED THIRD".
		LoseLabelToAddPlace.text = LoseHeaderText + placeWords[playersPlace - 1];
		
		continueButton.isEnabled = true;
		continueSymbol.alpha = 0.25f;
		
		
		continueButton.isEnabled = true;
		continueSymbol.alpha = 1.0f;
		
		CountGameOverInterval();
	}
	
	
	void ShowWinElements () {
		
		// Defaults to 1 when the key is missing; the label shows the stored value plus one, so a
		// stored 4 reads "...RACE 5".
		int raceNumber = PlayerPrefs.GetInt("NextRaceNumber", 1);
		
		foreach (GameObject item in LoseElements) {
			
			NGUITools.SetActive(item, false);	
		}
		
		foreach (GameObject item in WinElements) {
			
			NGUITools.SetActive(item, true);	
		}
		
		WinLabelToAddRaceNumber.text = WinHeaderText + (raceNumber + 1).ToString();
		
		continueButton.isEnabled = true;
		continueSymbol.alpha = 1.0f;
	}
	
	void CountGameOverInterval() {
		
			// Starts the counter at 1 on the first loss and adds 1 each later loss. Only the lose
			// path calls this.
			if (PlayerPrefs.HasKey("rateCounter") == false) {
				PlayerPrefs.SetInt("rateCounter", 1);
			} else {
				int rateCounter = PlayerPrefs.GetInt("rateCounter");
					rateCounter++;
				PlayerPrefs.SetInt("rateCounter", rateCounter);
			}
	}
}
