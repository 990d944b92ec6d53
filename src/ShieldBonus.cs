/*
 * Pickup that sends EnergyShieldActivated upward from the collider through its ancestors, with no
 * receiver required.
 */
using UnityEngine;

public class ShieldBonus : BasicBonus
{
	void Awake()
	{
		bonusType =  BonusType.Shield;
	}
	
	override public void FireEffect(GameObject targetGO)
	{
		targetGO.SendMessageUpwards("EnergyShieldActivated", SendMessageOptions.DontRequireReceiver);
	}
}
