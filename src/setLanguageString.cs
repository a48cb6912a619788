/*
 * Fills the sibling UI Text from FPLocalization at start. It shows either a plain string looked up
 * by LocalizationName, optionally upper-cased, or, with isArrayString set, the ArrayKey entry of a
 * string array.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Set language string.
/// </summary>
public class setLanguageString : MonoBehaviour {

	public string LocalizationName;
    public bool isArrayString;
    public int ArrayKey;
    public bool forceUpper;
    private Text text;

	// Use this for initialization
    void Awake()
    {
        text = GetComponent<Text>();
    }
    
    void Start()
    {
        if (!text)
        {
            Debug.LogWarning("Text object was not found!");
            return;
        }

        // A missing key leaves the text as it was, and forceUpper applies only to plain strings.
        if (!isArrayString)
        {
            if (FPLocalization.Instance.TextStrings.ContainsKey(LocalizationName))
            {
                text.text = FPLocalization.Instance.GetTS(LocalizationName);
                if (forceUpper)
                {
                    text.text = text.text.ToUpper();
                }
            }
        }
        else
        {
            if (FPLocalization.Instance.ArrayStrings.ContainsKey(LocalizationName))
            {
                text.text = FPLocalization.Instance.ArrayStrings[LocalizationName][ArrayKey];
            }
        }

    }
}
