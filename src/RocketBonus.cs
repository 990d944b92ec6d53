/*
 * Pickup that broadcasts AddAmmo with a homing-missile AmmoClip to the collider's grandparent and
 * all of that object's children.
 */
using UnityEngine;

public class RocketBonus : BasicBonus
{

	private AmmoClip ammoClip;
    public int TotalRockets = 1;

	void Awake()
	{
		bonusType =  BonusType.Rocket;
	    // The clip is built once in Awake. Its amount reflects TotalRockets at that moment, and
	    // the same instance is sent on every pickup.
	    ammoClip = new AmmoClip();
		ammoClip.ammoType = AmmoType.HomingMissile;
		ammoClip.amount = TotalRockets;

    }
	
	override public void FireEffect(GameObject targetGO)
	{
		targetGO.transform.parent.transform.parent.gameObject.BroadcastMessage("AddAmmo", ammoClip,SendMessageOptions.DontRequireReceiver);
	}
	
	private void SpawnRocket(GameObject targetGO)
	{
	    GameObject gameObjectOwner = targetGO.transform.parent.gameObject;
	    
	    if (gameObjectOwner != null)
	    {
	        var go = ObjectPool.instance.GetObjectForType("HomingMissile", false);
	        if (go != null)
	        {
	            go.transform.position = transform.position + transform.forward * 5.0f;
	            go.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
	            go.SendMessage("LookAtNearestWP");
	            MissileWarhead m = go.GetComponent<MissileWarhead>();
	            // activatorID holds the collider's parent. ownerCarID is set below only if that
	            // parent has its own parent.
	            m.activatorID = gameObjectOwner.GetInstanceID();
	            
	            if (gameObjectOwner.transform.parent)
	            {
	                m.ownerCarID = gameObjectOwner.transform.parent.GetInstanceID();
	            }
	        }
        }
	}
}
