/*
 * Spins the object around its local Y axis by rotationSpeed degrees each frame, so the spin rate
 * follows the frame rate.
 */
using UnityEngine;

public class SimpleRotation : MonoBehaviour {
	public float rotationSpeed=2;
	void Update () {
		transform.Rotate(0, rotationSpeed, 0);
	}
	
}
