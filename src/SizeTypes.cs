/// <summary>
/// Three sizes, Small, Medium and Large, valued 0, 1 and 2.
/// </summary>
public enum SizeTypes
{
    Small,
    Medium,
    Large
}
