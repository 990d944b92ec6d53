/*
 * Pickup that broadcasts AddMachineGunAmmo with its ammo count to the collider's grandparent and
 * all of that object's children.
 */
using UnityEngine;

public class BulletBonus : BasicBonus
{
    public int ammo = 50;
    
    void Awake()
	{
		bonusType =  BonusType.Bullet;
	}
	
	override public void FireEffect(GameObject targetGO)
	{
		targetGO.transform.parent.transform.parent.gameObject.BroadcastMessage("AddMachineGunAmmo", ammo,SendMessageOptions.DontRequireReceiver);
	}
}
