/// <summary>
/// LeftPortrait comes first as the default side (ShowDialogue's default argument).
/// </summary>
public enum PortraitType
{
    LeftPortrait,
    RightPortrait,
    DigitalPortrait,
    Center
}
