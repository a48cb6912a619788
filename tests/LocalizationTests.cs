/*
 * Checks that a setLanguageString component sets the Text on its object from FPLocalization during
 * a frame. It covers plain keys, upper-cased keys and array entries read by index. Unknown keys
 * leave the text as it was, and an object with no Text logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests
{
    /// <summary>
    /// Builds a labelled object whose Text starts as "old", so any label left untouched is easy to
    /// spot.
    /// </summary>
    static Text Label(string key, bool array = false, int index = 0, bool upper = false, string text = "old")
    {
        GameObject g = new GameObject("label");
        Text t = g.AddComponent<Text>();
        t.text = text;
        setLanguageString s = g.AddComponent<setLanguageString>();
        s.LocalizationName = key;
        s.isArrayString = array;
        s.ArrayKey = index;
        s.forceUpper = upper;
        return t;
    }

    [Fact]
    public void LabelsTakeTheirLocalizedStrings()
    {
        Fresh.Process();
        Text single = Label("play");
        Text upper = Label("back", upper: true);
        Text entry = Label("level_help_message_tempest", array: true, index: 2);
        Text missing = Label("no_such_key");
        Text missingArray = Label("no_such_key", array: true);
        new GameObject("no text").AddComponent<setLanguageString>().LocalizationName = "play";
        // The labels take their text on this frame. The object without a Text only logs the
        // warning.
        Host.Frame();
        Assert.Equal("Play", single.text);
        Assert.Equal("BACK", upper.text);
        Assert.Equal(FPLocalization.Instance.ArrayStrings["level_help_message_tempest"][2], entry.text);
        Assert.Equal("old", missing.text);
        Assert.Equal("old", missingArray.text);
        Assert.Contains("Warning: Text object was not found!", Host.Logs);
    }
}
