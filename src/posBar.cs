/*
 * Keeps this GUI element over actorPos by mapping the actor's main-camera viewport position into
 * the GUI camera's world space.
 */
using UnityEngine;

public class posBar : MonoBehaviour
{
	public Transform actorPos;
	public Camera guiCam;

	void Start ()
	{
		guiCam = NGUITools.FindCameraForLayer(gameObject.layer);
		Vector3 screenPos = Camera.main.WorldToViewportPoint(actorPos.position);
		screenPos.z = 0;
		Vector3 myWorldPos = guiCam.ViewportToWorldPoint(screenPos);
		transform.position = myWorldPos;
		
	}
	
	/// <summary>
	/// Repeats the mapping every frame after Update, so the element follows the actor's final
	/// position, then zeroes z.
	/// </summary>
	void LateUpdate ()
	{
		Vector3 screenPos = Camera.main.WorldToViewportPoint(actorPos.position);
		Vector3 myWorldPos = guiCam.ViewportToWorldPoint(screenPos);
		myWorldPos.z = 0;
		transform.position = myWorldPos;	
	}
}
