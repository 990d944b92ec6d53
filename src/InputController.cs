/*
 * Each frame, turns touches into the player vehicle's isScreenTouched flag or into a tap on a car.
 * Touches over an NGUI widget are skipped. A touch that has just begun is raycast from the game
 * camera, and hitting the car layer sends the hit object a Touched message.
 */
using UnityEngine;

public class InputController : MonoBehaviour {
	
	public Camera gameCamera;
	public UICamera NGUICamera;
	public SimpleVehicle playerVehicle;
	
	public LayerMask carTouchLayerMask;
	
	public bool isInput = false;
	
	public bool isScreenTouched = false;
	
	// Update is called once per frame
	void Update () {
		isScreenTouched = false;
		isInput = false;

		Vector3 touchPosition = Vector3.zero;		
		
		// While the pointer is over an NGUI object, the vehicle sees no touch.
		if (UICamera.hoveredObject != null) {
			playerVehicle.isScreenTouched = false;
			return ;
		}
		
		if (Input.touchCount > 0) 
		{
			if (Input.touches[0].phase == TouchPhase.Began) 
			{
				isInput = true;
				touchPosition = Input.touches[0].position;	
			}
			
			foreach (Touch touch in Input.touches ) {
				// Any finger not yet lifted or cancelled counts as holding the screen.
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
					isScreenTouched = true;
				}
				
			}
		} 
		
		
		
		if (isInput) {
			Vector3 touchPosition3d = new Vector3(touchPosition.x, touchPosition.y, 0) ;
			Ray ray = gameCamera.ScreenPointToRay(touchPosition3d);
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit, 100, carTouchLayerMask)) {
				playerVehicle.isScreenTouched = false;
				// A car tap clears the vehicle's flag, so the same press is not also passed on as
				// a screen hold.
				hit.transform.gameObject.SendMessage("Touched",SendMessageOptions.DontRequireReceiver);
			} else {
				playerVehicle.isScreenTouched = isScreenTouched;
			}
		} else {
			playerVehicle.isScreenTouched = isScreenTouched;
		}
	}
}
