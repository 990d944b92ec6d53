/*
 * Turns a light to face the main camera every frame and, after an initial delay, blinks its flash
 * renderer on and off with each phase lasting blinkPeriod seconds.
 */
using UnityEngine;
using System.Collections;

public class SignalLight : MonoBehaviour {
	private Transform targetTransform;
	public Renderer flashRenderer;
	public float delay = 0.2f;
	public float blinkPeriod = 0.2f;


	void Start () {
		Camera camera = Camera.mainCamera;
		targetTransform = camera.transform;
		StartCoroutine("Blink");
	}
	
	void LateUpdate () {
		transform.LookAt(targetTransform, Vector3.up);
	}
	
	IEnumerator Blink(){
		yield return new WaitForSeconds(delay);
		
		while(true)
		{
			// With the default 0.2 s period, one on-off cycle takes 0.4 s.
			flashRenderer.enabled = true;
	    	yield return new WaitForSeconds(blinkPeriod);
			flashRenderer.enabled = false;
			yield return new WaitForSeconds(blinkPeriod);
		}
	}
}
