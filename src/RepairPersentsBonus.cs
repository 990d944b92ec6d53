/*
 * Pickup that sends RepairPersents with repairPersents (25 by default) upward from the collider
 * through its ancestors.
 */
using UnityEngine;

public class RepairPersentsBonus : BasicBonus
{
	public int repairPersents = 25;
	
	void Awake()
	{
		bonusType =  BonusType.Repair;
	}
	
	override public void FireEffect(GameObject targetGO)
	{
		targetGO.SendMessageUpwards("RepairPersents", repairPersents, SendMessageOptions.DontRequireReceiver);
	
	}
}
