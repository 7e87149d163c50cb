/// <summary>
/// Two opposite modes; EnableOnlyInTheseConditions is 0, the value of an unset field.
/// </summary>
public enum ActivationType
{
    EnableOnlyInTheseConditions,
    DisableOnlyInTheseConditions
}
