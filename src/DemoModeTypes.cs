/// <summary>
/// Two demo modes, one a ground city and one a space city.
/// </summary>
public enum DemoModeTypes
{
    GroundCityMode,
    SpaceCityMode
}
