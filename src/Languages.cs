/// <summary>
/// TranslationSystem loads Resources/Languages/Final/ + the member name in lower case, so each
/// name must match its language file. English comes first as the default.
/// </summary>
public enum Languages
{
    English,
    Portuguese,
    Spanish,
    German,
    French,
    Japanese,
    Korean,
    Chinese
}
