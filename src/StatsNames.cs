/// <summary>
/// Four stat names, Armor, Engine, Guns and Nitro, valued 0 to 3.
/// </summary>
public enum StatsNames
{
	Armor,
	Engine,
	Guns,
	Nitro
}
