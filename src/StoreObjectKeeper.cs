/*
 * Points this object's button at the shared store object, unless a button target is already set.
 */
using UnityEngine;

public class StoreObjectKeeper : MonoBehaviour
{
	private GameObject storeGO;
	
	void Start ()
	{
		storeGO = GameObject.Find("CommonObjects/Store");
		
		GameObject buttonTarget = gameObject.GetComponent<UIButtonMessage>().target;
		if (buttonTarget == null)
			gameObject.GetComponent<UIButtonMessage>().target = storeGO;
	}
}
