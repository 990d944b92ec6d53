/*
 * Makes a muzzle flash flicker by rescaling it each frame to 0.5 to 1.5 times scaleMultiplyer and,
 * if enabled, spinning it about its local forward axis.
 */
using UnityEngine;

public class MuzzleFlashStill : MonoBehaviour {

	public float scaleMultiplyer = 25.0f;
	
	public bool stillRotation = true;
	public float rotationSpeed = 20.0f;
	
	void Update () {
		
		transform.localScale = Vector3.one * scaleMultiplyer * Random.Range(0.5f, 1.5f);
		
		
		if (stillRotation) {
			transform.RotateAroundLocal(Vector3.forward, rotationSpeed*Time.deltaTime);
		}
		
	}
}
