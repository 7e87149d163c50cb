/// <summary>
/// Names two address families: IPv4 as 0 and IPv6 as 1.
/// </summary>
public enum ADDRESSFAM
{
    IPv4,
    IPv6
}
