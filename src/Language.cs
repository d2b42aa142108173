/// <summary>The game's texts, by key and category, from the localization file.</summary>
public static class Language
{
    public static string Get(string key, string category) { throw new System.NotImplementedException("Level data"); }
    public static bool Has(string key, string category) { throw new System.NotImplementedException("Level data"); }
}

public static class LocalizationUtils
{
    /// <summary>The text of the key in the plural form for n.</summary>
    public static string GetPluralized(string key, string category, int n) { throw new System.NotImplementedException("Level data"); }
}

public static class TextUtils
{
    public static string ReplaceDialogueTextByUserInput(string text) { throw new System.NotImplementedException("Level data"); }
    public static string SecondsToText(int seconds) { throw new System.NotImplementedException("Level data"); }
}
