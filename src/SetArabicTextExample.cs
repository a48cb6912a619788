/*
 * Sets this object's GUIText to the inspector text after passing it through ArabicFixer.Fix.
 */
using ArabicSupport;
using UnityEngine;

public class SetArabicTextExample : MonoBehaviour
{
	public string text;
	public bool tash;
	
	void Start()
	{
		gameObject.GetComponent<GUIText>().text = ArabicFixer.Fix(text, tash, true);
	}
	
	void Update()
	{
	}
}
