/*
 * Reparents itself under the GameObject named UI when one exists at Start.
 */
using UnityEngine;

public class HUDPanel : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		GameObject HUD_UI = GameObject.Find("UI");
		if(HUD_UI) {
			transform.parent = HUD_UI.transform;
		}
	}
	
}
