/// <summary>
/// Seven city colour choices, valued 0 for Brown to 6 for Gray.
/// </summary>
public enum CityColorTypes
{
    Brown,
    Blue,
    Red,
    Dark,
    Yellow,
    White,
    Gray
}
