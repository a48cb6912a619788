using UnityEngine;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// The game's texts by key, loaded once from the Localization text asset in Resources.
/// </summary>
public class FPLocalization {

    static FPLocalization instance;

    public Dictionary<string, string> TextStrings = new Dictionary<string, string>();
    public Dictionary<string, string[]> ArrayStrings = new Dictionary<string, string[]>();

    public static FPLocalization Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FPLocalization();
                TextAsset data = Resources.Load("Localization") as TextAsset;
                if (data != null)
                {
                    FPLocalization loaded = JsonSerializer.Deserialize<FPLocalization>(data.text, new JsonSerializerOptions { IncludeFields = true });
                    instance.TextStrings = loaded.TextStrings;
                    instance.ArrayStrings = loaded.ArrayStrings;
                }
            }
            return instance;
        }
    }

    /// <summary>The text for key; the key itself when the strings have none.</summary>
    public string GetTS(string key)
    {
        string text;
        return TextStrings.TryGetValue(key, out text) ? text : key;
    }

    /// <summary>Numbers in the language's numerals: the shipped strings are English, whose numerals are the digits themselves.</summary>
    public string NumberToLocalizedString(string number)
    {
        return number;
    }
}
