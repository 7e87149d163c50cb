/// <summary>
/// No members are declared; its default value is the unnamed zero.
/// </summary>
public enum cardType
{
}
