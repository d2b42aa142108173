using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's texts, by key and category, from the localization file Resources/Localization/Texts: one
/// "Category.Key = text" a line; a text with plural forms gives them as "one|other", with {0} for the number.
/// </summary>
public static class Language
{
    private static Dictionary<string, string> _texts;

    private static Dictionary<string, string> Texts
    {
        get
        {
            if (_texts == null)
            {
                _texts = new Dictionary<string, string>();
                var asset = Resources.Load<TextAsset>("Localization/Texts");
                if (asset)
                    foreach (var line in asset.text.Split('\n'))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0 && !line.StartsWith("#"))
                            _texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
            }
            return _texts;
        }
    }

    /// <summary>The text of the key, or the key itself when the file has no such text.</summary>
    public static string Get(string key, string category)
    {
        string text;
        return Texts.TryGetValue(category + "." + key, out text) ? text.Split('|')[0] : key;
    }

    public static bool Has(string key, string category)
    {
        return Texts.ContainsKey(category + "." + key);
    }

    internal static string GetRaw(string key, string category)
    {
        string text;
        return Texts.TryGetValue(category + "." + key, out text) ? text : key;
    }
}

public static class LocalizationUtils
{
    /// <summary>The text of the key in the plural form for n, with n in place of {0}.</summary>
    public static string GetPluralized(string key, string category, int n)
    {
        var forms = Language.GetRaw(key, category).Split('|');
        var form = n == 1 || forms.Length == 1 ? forms[0] : forms[1];
        return string.Format(CultureInfo.InvariantCulture, form, n);
    }
}

public static class TextUtils
{
    /// <summary>The text with the name the player chose in place of {name}.</summary>
    public static string ReplaceDialogueTextByUserInput(string text)
    {
        return text.Replace("{name}", MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.Progress.userName);
    }

    /// <summary>A time left as "1d 02:03:04", or "02:03:04" under a day.</summary>
    public static string SecondsToText(int seconds)
    {
        var t = System.TimeSpan.FromSeconds(Mathf.Max(0, seconds));
        var hms = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        return t.Days > 0 ? t.Days + "d " + hms : hms;
    }
}
