/*
 * Waits one second after the scene starts, then loads the MainMenu scene.
 */
using UnityEngine;

public class Loading : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Invoke("startMainScene",1);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void startMainScene()
	{
		Application.LoadLevel("MainMenu");
	}
}
