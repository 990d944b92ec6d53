/// <summary>
/// Two missile kinds for ammunition: homing, and frozen.
/// </summary>
public enum AmmoType
{
	HomingMissile,
	FrozenMissile
}
