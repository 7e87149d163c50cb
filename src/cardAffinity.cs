/// <summary>
/// Declares no named values, so a field of this type starts at zero.
/// </summary>
public enum cardAffinity
{
}
