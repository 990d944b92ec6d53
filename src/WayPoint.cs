/*
 * Holds a waypoint's braking speeds, turn flag and road width, and can draw a marker and a
 * road-width line in the editor.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour {
	//calculation data
	public int softBrake;
	public int hardBrake;
	public bool inTurn; //car is in a turn
	public float roadWidth = 4f;
	public bool drawGizmo = false;

	void OnDrawGizmos(){
		if(drawGizmo){
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(transform.position, 0.5f);
			Gizmos.DrawLine(transform.position + transform.right*roadWidth/2f, transform.position - transform.right*roadWidth/2f);
		}
	
	}
}
