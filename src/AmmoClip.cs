/*
 * Plain data holder pairing an ammo amount with its AmmoType.
 */
using UnityEngine;

public class AmmoClip {
	public int amount;
	public AmmoType ammoType;
}
