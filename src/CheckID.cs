/*
 * Has no behaviour: its Start method is empty.
 */
using UnityEngine;

public class CheckID : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
