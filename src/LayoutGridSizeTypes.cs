/// <summary>
/// Four grid sizes, each named with its side count, from 4x4 to 16x16.
/// </summary>
public enum LayoutGridSizeTypes
{
    Small_4x4,
    Medium_8x8,
    Large_12x12,
    Huge_16x16
}
