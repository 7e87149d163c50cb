/// <summary>
/// Has no named members; an unset field of it simply holds zero.
/// </summary>
public enum cardElemental
{
}
