/*
 * Turns the object to face the main camera every frame, and in the editor draws a cube of side
 * gizmoScale at its position when drawGizmo is set.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    Transform targetTransform;
	public float gizmoScale = 5.0f;
	public bool drawGizmo = true;
	public Color gizmoColor = Color.magenta;


    void Start(){
		Camera camera = Camera.mainCamera;
        targetTransform = camera.transform;
    }
	
    void Update(){
		transform.LookAt(targetTransform, Vector3.up);
    }
	
	void OnDrawGizmos(){
		if(!drawGizmo)	return;
		
		Gizmos.color = gizmoColor;
		Gizmos.DrawCube(transform.position, Vector3.one * gizmoScale);
	}
}
