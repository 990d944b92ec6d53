/*
 * The upgrade a shop item applies. Its value indexes SimpleVehicle.effectNames and the bars of
 * MenuBarsController, so the order is acceleration, speed, handling.
 */
public enum UpgradeEffects
{
	Acceleration,
	Speed,
	Handling
}
