/*
 * Unity component whose empty Start callback does no work when the object starts.
 */
using UnityEngine;

public class GameUIPanel : MonoBehaviour {
	
	void Start () {
	
	}
}
