/*
 * Runs the car store screen: it cycles through car display and detail objects, shows buy or select
 * state, and spends or grants coins kept in PlayerPrefs under "Coins". Owned cars are marked by a
 * non-empty PlayerPrefs string at "InCollection" plus the car object's name. In-app purchases are
 * forwarded to BE, and granting happens through static flags that Update polls and clears each
 * frame. Start, Select and Next or Previous all end by refreshing the lock and label state through
 * setLockNText.
 */
using UnityEngine;

public class StoreController : MonoBehaviour {

public GameObject[] CarsToDisplay;
public GameObject[] CarsDetails;

/// <summary>
/// Index into CarsToDisplay and CarsDetails; the two arrays are read with the same index.
/// </summary>
int ind;

GameObject ActiveCar;

public AudioClip MainSound;

public UILabel status;

public GameObject Lock;

string selectedCarForPurchase;

public UILabel Price;

public UILabel TotalCoins;

/// <summary>
/// Static, so any code can set it; Update consumes it only outside the MainMenu scene.
/// </summary>
public static bool CarPurchaseSuccesfully=false;



//ADS
public static bool BUY0 = false;
public static bool BUY1 = false;
public static bool BUY2 = false;
public static bool BUY_Remove = false;


public Notification Notify;
public GameObject Loading;

public GameObject PriceTag;
public GameObject BuyPanel;
public GameObject DefaultPanel;


public BillingExample BE;
/// <summary>
/// In MainMenu the store UI is skipped entirely; elsewhere the first car becomes active, matching
/// ind's default of 0.
/// </summary>
void Start () {

		if (Application.loadedLevelName == "MainMenu") {
				return;
		}

		TotalCoins.text = "" + PlayerPrefs.GetInt ("Coins", 0);



		ActiveCar = CarsToDisplay [0];
		setLockNText ();

}

void Update(){


		// Each flag is cleared before its grant runs, so one set grants exactly once. These grants
		// also run in MainMenu, before the scene check below.
		if (BUY0) {
				BUY0 = false;
				Grant1 ();
		}
		if (BUY1) {
				BUY1 = false;
				Grant2 ();
		}
		if (BUY2) {
				BUY2 = false;
				Grant3 ();
		}
		if (BUY_Remove) {
				BUY_Remove = false;
				Grant_RemoveAds();

		}

		if (Application.loadedLevelName == "MainMenu") {
				return;
		}

	if (CarPurchaseSuccesfully) {
			CarPurchaseSuccesfully=false;
		UnlockSpecificCar ();
	}
}


public void Back(){


	Application.LoadLevel("MainMenu");

}

public void Select(){

	string id="InCollection"+ActiveCar.name;

	// An empty string means the car is not owned, so the car is bought; otherwise it is chosen and
	// the race scene loads.
	if (PlayerPrefs.GetString (id, "") == "") {
		
	
		selectedCarForPurchase=id;
		
		// Equal coins are enough: with 700 coins and a price of 700, the balance becomes 0.
		if (PlayerPrefs.GetInt ("Coins", 0) >= ActiveCar.GetComponent <CustomCars>().MyPrice) {
			
			int val= PlayerPrefs.GetInt ("Coins", 0);

			val=val-ActiveCar.GetComponent <CustomCars>().MyPrice;

			PlayerPrefs.SetInt ("Coins", val);

			TotalCoins.text = "" + PlayerPrefs.GetInt ("Coins", 0);

			PlayerPrefs.SetString(selectedCarForPurchase,"True");

			Notify.gameObject.SetActive(true);
					
			Notify.MyText("PURCHASED");
					
		} else {

			Notify.gameObject.SetActive(true);
					
			Notify.MyText("LESS COINS");

		}

	}//Check For Not Being Bought
	else
	{

		PlayerPrefs.SetString("SelectedCar",ActiveCar.name);
		Loading.SetActive(true);
		Application.LoadLevel("Asphalt2");

	}

	setLockNText ();

}

/// <summary>
/// Marks the car stored by the last Select call as owned.
/// </summary>
void UnlockSpecificCar(){


		PlayerPrefs.SetString (selectedCarForPurchase, "True");


}

void setLockNText(){

	string id="InCollection"+ActiveCar.name;
		
			// Unowned cars show BUY with the lock and price visible; owned ones show SELECT and
			// hide them.
			if (PlayerPrefs.GetString (id, "") == "") {

				status.text="BUY";
				Lock.SetActive(true);
				PriceTag.SetActive(true);
				Price.gameObject.SetActive(true);
			
			} 
			else 
			{
				status.text="SELECT";
						Lock.SetActive(false);
						PriceTag.SetActive(false);
					Price.gameObject.SetActive(false);
			}

}

public void Next(){

		CarsToDisplay [ind].SetActive (false);
		CarsDetails [ind].SetActive (false);
		// Wraps forward: with 4 cars, index 3 goes to 0.
		ind = (ind + 1) % CarsToDisplay.Length;
		CarsToDisplay [ind].SetActive (true);
		CarsDetails [ind].SetActive (true);
		ActiveCar = CarsToDisplay [ind];

		setLockNText ();

		Price.text = "" + ActiveCar.GetComponent <CustomCars>().MyPrice;
					
		// Switching cars resets the stored colour choice to 0.
		PlayerPrefs.SetInt ("MyColour", 0);

}

public void Previous(){

		CarsToDisplay [ind].SetActive (false);
		CarsDetails [ind].SetActive (false);
		ind = ind - 1;
		// Wraps backward: index 0 goes to the last car.
		if (ind<0) {
			ind=CarsToDisplay.Length-1;
		}
		CarsToDisplay [ind].SetActive (true);
		CarsDetails [ind].SetActive (true);
		 ActiveCar = CarsToDisplay [ind];

		setLockNText ();

Price.text = "" + ActiveCar.GetComponent <CustomCars>().MyPrice;

		PlayerPrefs.SetInt ("MyColour", 0);

}


public void NextColour(){



		//Find Car
		GameObject CurrCar=GameObject.FindGameObjectWithTag("Car");

		//Change Colour
		CurrCar.GetComponent <CustomCars>().NextColour();




}

public void OpenBuy(){


		// Open and close slide both panels in opposite directions over 0.5 seconds, using local y
		// positions.
		iTween.MoveTo(BuyPanel.gameObject,iTween.Hash("y",-100,"islocal",true,"easetype",iTween.EaseType.easeInOutExpo,"time",0.5f));

		iTween.MoveTo(DefaultPanel.gameObject,iTween.Hash("y",110,"islocal",true,"easetype",iTween.EaseType.easeInOutExpo,"time",0.5f));

}

public void CloseBuy(){


		iTween.MoveTo(BuyPanel.gameObject,iTween.Hash("y",-310,"islocal",true,"easetype",iTween.EaseType.easeInOutExpo,"time",0.5f));

		iTween.MoveTo(DefaultPanel.gameObject,iTween.Hash("y",-100,"islocal",true,"easetype",iTween.EaseType.easeInOutExpo,"time",0.5f));

}




public void Purchase1(){
		BE.Purchase_1();

}
public void Purchase2(){
		BE.Purchase_2();

}
public void Purchase3(){
		BE.Purchase_3();

}

public void Purchase_RemoveAds(){
		BE.RemoveAds();

}

public void Restore(){
		BE.Restore();

}

public void Grant1(){
		// Adds 200 coins: 300 becomes 500, then the label is refreshed from the stored value.
		int val= PlayerPrefs.GetInt ("Coins", 0);
		val = val + 200;
		PlayerPrefs.SetInt ("Coins", val);

		Notify.gameObject.SetActive(true);
		Notify.MyText("PURCHASED");
		TotalCoins.text = "" + PlayerPrefs.GetInt ("Coins", 0);


	}

public void Grant2(){

		int val= PlayerPrefs.GetInt ("Coins", 0);
		val=val+500;
		PlayerPrefs.SetInt ("Coins", val);

		Notify.gameObject.SetActive(true);
		Notify.MyText("PURCHASED");
		
		TotalCoins.text = "" + PlayerPrefs.GetInt ("Coins", 0);


}

public void Grant3(){

		int val= PlayerPrefs.GetInt ("Coins", 0);
		// 1200 coins, the largest of the three grants.
		val=val+1200;
		PlayerPrefs.SetInt ("Coins", val);

		Notify.gameObject.SetActive(true);
		Notify.MyText("PURCHASED");
		
		TotalCoins.text = "" + PlayerPrefs.GetInt ("Coins", 0);

	}

public void Grant_RemoveAds(){

		// Stored as 1.
		PlayerPrefs.SetInt ("RemoveAds", 1);
		Notify.gameObject.SetActive(true);
		Notify.MyText("PURCHASED");

}
bool InternetCheck(){

	// Returns true only on Wi-Fi reachability; any other state shows the error text and returns
	// false.
	if (iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaWiFiNetwork) {

			return true;
	}

	Notify.MyText("Conncetion Error");

	return false;
	
}

}
