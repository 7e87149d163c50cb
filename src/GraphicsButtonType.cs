/// <summary>
/// Four graphics button kinds, Resolution 0 to Profiles 3; Resolution is default.
/// </summary>
public enum GraphicsButtonType
{
    Resolution,
    FPS,
    VisualEffects,
    Profiles
}
