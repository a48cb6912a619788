using UnityEngine;

/// <summary>
/// Seperator can be applied to any field in script to give it a header in inspector
/// </summary>
public class SeparatorAttribute : PropertyAttribute {

	public readonly string title;

	public SeparatorAttribute(){
		// The parameterless form gives an empty title rather than null.
		this.title = string.Empty;
	}

	public SeparatorAttribute(string _title){
		this.title = _title;
	}
}
