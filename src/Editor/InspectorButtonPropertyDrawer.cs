using System.Reflection;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Draws a field marked with InspectorButtonAttribute as a button of its ButtonWidth; a click calls
/// the method named MethodName on the inspected object, private ones too.
/// </summary>
[CustomPropertyDrawer (typeof (InspectorButtonAttribute))]
public class InspectorButtonPropertyDrawer : PropertyDrawer
{
	public override void OnGUI (Rect position, SerializedProperty prop, GUIContent label)
	{
		InspectorButtonAttribute inspectorButtonAttribute = (InspectorButtonAttribute) attribute;
		Rect buttonRect = new Rect (position.x + (position.width - inspectorButtonAttribute.ButtonWidth) * 0.5f, position.y, inspectorButtonAttribute.ButtonWidth, position.height);

		if (GUI.Button (buttonRect, inspectorButtonAttribute.MethodName))
		{
			Object target = prop.serializedObject.targetObject;
			MethodInfo method = target.GetType ().GetMethod (inspectorButtonAttribute.MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method.Invoke (target, null);
		}
	}
}
