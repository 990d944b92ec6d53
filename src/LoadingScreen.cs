/*
 * Fades between scenes with a TweenAlpha found in its children and hides or shows a shared
 * "ObjectsToHide" object. Start stores both in static fields, so the static FadeIn, FadeOut,
 * ShowWindow and HideWindow work without a reference, and the LoadingScreen that starts last owns
 * them. After each scene load, the first frame with time passed runs SwitchLevels once, for level
 * indices above 1.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour {
	
	public static TweenAlpha tweenAlpha;
	public static GameObject objectToHide;
	UIStretch[] stretchScripts; 
	bool isStarted;
	
	void Awake() {
		
	}
	
	// Use this for initialization
	void Start() {
		
		tweenAlpha = base.gameObject.GetComponentInChildren<TweenAlpha>();
		
		if (tweenAlpha == null) {
			Debug.LogError("Can't find TweenAlpha");
		} else {
			// The tween is kept off until FadeIn or FadeOut turns it on.
			tweenAlpha.enabled = false;
		}
		
		
		
		objectToHide = GameObject.Find("ObjectsToHide");
		
		if (objectToHide == null) {
			Debug.LogError("################ Can't find HideGO #################");
		} else {
			NGUITools.SetActive(objectToHide, false);
		}
		
		UIStretch [] stretchScripts = base.gameObject.GetComponentsInChildren<UIStretch>();
	}

	void Update() {
		
		// OnLevelWasLoaded clears isStarted, so this fires once per loaded scene, on the first
		// frame with time passed since the load.
		if (Time.timeSinceLevelLoad > 0 && !isStarted) {
			
			isStarted = true;
			LevelLoaded();
		}
	}
	

	public void LevelLoaded() {
		// Levels with index 0 and 1 skip the fade sequence.
		if ( Application.loadedLevel > 1 ) {
			StartCoroutine("SwitchLevels");
		}
	}
	
	void OnLevelWasLoaded (int level) {
		isStarted = false;
		
		GameObject screens = GameObject.Find("Screens");
	
		if (screens == null) {
			Debug.LogError("Can't find Screens GO");
			return;
		}
		
	}
	
	public static void ShowWindow () {
		if (objectToHide !=  null) {
			NGUITools.SetActive(objectToHide, true);	
		} else {
			
			Debug.LogError("ShowWindow: Can't find OBJECTS TO HIDE");
		}
	}
	
	
	public static void HideWindow() {
		if (objectToHide !=  null) {
			
			NGUITools.SetActive(objectToHide, false);	
		}
	}
	
	
	public static void FadeIn() {
		
		if (tweenAlpha == null) {
			Debug.LogError("Can't find TweenAlpha");
			return;
		}
		
		tweenAlpha.enabled = true;
			
		// Play(true) runs the tween forward and Play(false) runs it in reverse.
		tweenAlpha.Play(true);
	}
	
	public static void FadeOut() {
	
		if (tweenAlpha == null) {
			Debug.LogError("Can't find TweenAlpha");
			return;
		}
		
		tweenAlpha.enabled = true;
			
		tweenAlpha.Play(false);
	}
	
	
	IEnumerator SwitchLevels() {
		
			FadeIn();
	
			// Waits one second on scaled time, then reverses the fade, hides the shared object and
			// posts ScenesTransactionFinished.
			yield return new WaitForSeconds(1);
			
			FadeOut();
			
			HideWindow();
		
			NotificationCenter.DefaultCenter.PostNotification(this, "ScenesTransactionFinished");
		
		
			yield return new WaitForSeconds(1);
		
	}
	
}
