using UnityEngine;
using System;

/// <summary>
/// Marks a field so the inspector can draw a button that calls the method named MethodName.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute {
	//name of the method to create a button for
	public readonly string MethodName;

	//default width of 80 px
    public static float kDefaultButtonWidth = 80;

	/// <summary>
	/// Each attribute starts at the static default width of 80 unless ButtonWidth is set.
	/// </summary>
	private float _buttonWidth = kDefaultButtonWidth;
	//width of the button, 80px by default
    public float ButtonWidth {
	    get { return _buttonWidth; }
	    set { _buttonWidth = value; }
    }
	public InspectorButtonAttribute(string MethodName) {
		this.MethodName = MethodName;
	}
}
