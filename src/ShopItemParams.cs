/*
 * Toggles a shop upgrade. Each click flips its state and shows or hides the check object. It also
 * adds or subtracts effectValue from the total saved in PlayerPrefs under the
 * SimpleVehicle.effectNames entry for its effect, stores its on/off flag, and asks
 * MenuBarsController to redraw the matching bar. Start only restores the check mark from the saved
 * flag and doesn't reapply the effect, since the total is already saved.
 */
using UnityEngine;


public class ShopItemParams : MonoBehaviour {
	public UpgradeEffects effectName;
	public int effectValue;
	public GameObject check;
	public bool isActivated;
	public MenuBarsController barsController;

	/// <summary>
	/// Forms part of the saved flag's key, so items with the same name share one flag.
	/// </summary>
	public string itemName="UnknownItem";
	[HideInInspector]
	public static string playerPrefsPrefix = "ShopItem";

	void Start () {
		ChangeVisualStateDueToPlayerPrefs();
	}

	public void ChangeVisualStateDueToPlayerPrefs() {
		isActivated=isAllreadyActivated();
		Debug.Log("ChangeVisualStateDueToPlayerPrefs isActivated = " + isActivated);
		if(isActivated) {
			Debug.Log("Allready activated");
			VisualActivated();
		} else {
			VisualDeactivated();
		}
	}

	public void OnClick() {
		ChangeState();
	}

	void ChangeState() {
		isActivated=!isActivated;
		if(isActivated) {
			VisualActivated();
			ActivateEffect();
		} else {
			VisualDeactivated();
			DeactivateEffect();
		}
		SaveStateInPlayerPrefs();
	}
	
	public void VisualActivated() {
		check.SetActive(true);
	}
	
	public void VisualDeactivated() {
		check.SetActive(false);
	}

	void ActivateEffect() {
		isActivated=true;
		ApplyEffect(effectValue);
	}

	void DeactivateEffect() {
		isActivated=false;
		ApplyEffect(-effectValue);
	}

	void ApplyEffect(int val) {
		// The enum value indexes both effectNames and the bar to refresh, so its order must match
		// 0 acceleration, 1 speed, 2 handling.
		int index = (int)effectName;
		int currentOriginalParameterValue=0;
		// A missing key counts as 0, so the first activation stores effectValue; deactivating
		// later subtracts it again, so 10 then -10 gives 0.
		if(PlayerPrefs.HasKey(SimpleVehicle.effectNames[index])) {
			currentOriginalParameterValue = PlayerPrefs.GetInt(SimpleVehicle.effectNames[index]);
			currentOriginalParameterValue+=val;
		}	else {
			currentOriginalParameterValue=val;
		}
		PlayerPrefs.SetInt(SimpleVehicle.effectNames[index], currentOriginalParameterValue);
		barsController.UpdateInfoForParam(index);
	}

	bool isAllreadyActivated() {
		if(PlayerPrefs.HasKey(playerPrefsPrefix+itemName+"Activated")) {
			int savedState = PlayerPrefs.GetInt(playerPrefsPrefix+itemName+"Activated");
			Debug.Log("Key "+playerPrefsPrefix+itemName+"Activated"+" is "+savedState);
			// Any stored value other than 0 or 1 reads as not activated.
			if(savedState==0) {
				return false;
			} else if(savedState==1) {
				return true;
			}
		}
		return false;
	}
	
	void SaveStateInPlayerPrefs() {
		int savedState = 0;
		if(isActivated) {
			savedState=1;
		}
		PlayerPrefs.SetInt(playerPrefsPrefix+itemName+"Activated", savedState);
	}
}
