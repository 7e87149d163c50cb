/// <summary>
/// How a profile aims the sword: keyboard profiles default to Aim, controller profiles to Walk.
/// </summary>
public enum SwordDirection
{
    Aim,
    Walk,
    Auto,
    Back
}
