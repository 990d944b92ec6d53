/// <summary>
/// A city's setting, on the ground or in outer space.
/// </summary>
public enum CityEnvironmentTypes
{
    Ground,
    OuterSpace
}
