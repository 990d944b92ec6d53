/*
 * When an object named exactly "Player" enters the trigger, the coin adds to the CoinsManager
 * count, hides itself and its first child, turns its trigger off, and brings all three back five
 * seconds later.
 */
using UnityEngine;

public class CoinsStrategy : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnTriggerEnter(Collider other)
	{
		string player = other.gameObject.name;
		if(player == "Player")
		{
			GameObject.Find("CoinsManager").GetComponent<CoinsManager>().UpdateCoins();
			transform.renderer.enabled = false;
			GetComponent<Collider>().enabled = false;
			transform.GetChild(0).gameObject.SetActive(false);
			Invoke("EnableAgain",5.0f);
		}
	}
	void EnableAgain()
	{
		transform.GetChild(0).gameObject.SetActive(true);
		transform.renderer.enabled = true;
		GetComponent<Collider>().enabled = true;
	}
}
