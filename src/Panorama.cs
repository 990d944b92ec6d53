/*
 * Spins this object about its Y axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class Panorama : MonoBehaviour {
	
	public float rotationSpeed = 2f;

	void Update () 
	{
		transform.Rotate(new Vector3(0, Time.deltaTime * rotationSpeed, 0));
	}
}
