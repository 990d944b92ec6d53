/// <summary>
/// Has no named values, so only its default zero or casts give values.
/// </summary>
public enum InfluenceType
{
}
