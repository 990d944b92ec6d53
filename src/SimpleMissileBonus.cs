/*
 * Defines a pickup bonus that gives ammo. Its clip is built in Start from the inspector's type and
 * amount.
 */
using UnityEngine;

public class SimpleMissileBonus : BasicBonus
{
	private void Awake()
	{
		this.bonusType = BonusType.SimpleMissile;
	}

	private void Start()
	{
		this.ammoClip = new AmmoClip();
		this.ammoClip.ammoType = this.ammotype;
		this.ammoClip.amount = this.ammo;
	}

	public override void FireEffect(GameObject targetGO)
	{
		// AddAmmo is broadcast from targetGO's grandparent to all of that object's children, and
		// objects without a receiver are ignored.
		targetGO.transform.parent.transform.parent.gameObject.BroadcastMessage("AddAmmo", this.ammoClip, SendMessageOptions.DontRequireReceiver);
	}

	public AmmoType ammotype;

	private AmmoClip ammoClip;

	public int ammo = 1;
}
