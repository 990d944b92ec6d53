using UnityEngine;

public class StartAppBackPlugin : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartApp.StartAppWrapper.loadAd();
		// With no ad to show, the menu hears so once every Start of the scene has run.
		Invoke("NoMoreAdsInMainMenu", 0f);
	}

	void NoMoreAdsInMainMenu() {
		NotificationCenter.DefaultCenter.PostNotification(this, "noMoreAdsWillBeShownInMainMenu");
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.Escape)) {
			if(!StartApp.StartAppWrapper.onBackPressed(gameObject.name)) {
				exit();
			}
		}
	}
	
	void exit(){
		Application.Quit();
	}
}
