/*
 * Fills the label once, at Start, with a random name from RandomNaming.
 */
using UnityEngine;

public class PlayerNameLabel : MonoBehaviour {

	public UILabel label;

	void Start () {
		label.text = RandomNaming.instance.GetRandomName();

	}
}
