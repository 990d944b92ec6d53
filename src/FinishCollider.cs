/*
 * When an object tagged vehicleColliderGOTag enters this trigger, sends OnFinishColliderCollision
 * with that object to finishMessageReceiver, or logs an error when no receiver is set.
 */
using UnityEngine;

public class FinishCollider : MonoBehaviour {
	public GameObject finishMessageReceiver;
	public string vehicleColliderGOTag = "Vehicle";
	
	void OnTriggerEnter(Collider other) {
		if(finishMessageReceiver == null){
			Debug.LogError("There is no finish message receiver");
			return;
		}
		
		if(other.gameObject.CompareTag(vehicleColliderGOTag)){
			finishMessageReceiver.SendMessage("OnFinishColliderCollision", other.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
