/// <summary>
/// Three sizes ordered Small 0, Medium 1, Large 2; Small is default.
/// </summary>
public enum FontSize
{
    Small,
    Medium,
    Large
}
