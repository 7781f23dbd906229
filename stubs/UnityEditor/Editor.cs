// Stand-in for the Unity editor's inspector: property drawers, the serialized property's target, and the host's inspector that draws through them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
	[AttributeUsage (AttributeTargets.Class)]
	public class CustomPropertyDrawer : Attribute
	{
		internal Type type;

		public CustomPropertyDrawer (Type type) { this.type = type; }
	}

	public class PropertyDrawer
	{
		public PropertyAttribute attribute { get; internal set; }

		public virtual void OnGUI (Rect position, SerializedProperty property, GUIContent label) { }
	}

	public class SerializedObject
	{
		public Object targetObject { get; internal set; }
	}

	public class SerializedProperty
	{
		public SerializedObject serializedObject { get; internal set; }
	}

	// The host's inspector: draws each field of the object that has a drawer for one of its PropertyAttributes;
	// the button whose text is clickedButton reports a click.
	public static class Inspector
	{
		public static void Draw (Object target, string clickedButton = null)
		{
			Type[] drawers = AppDomain.CurrentDomain.GetAssemblies ()
				.Where (a => a.GetReferencedAssemblies ().Any (n => n.Name == typeof (PropertyDrawer).Assembly.GetName ().Name))
				.SelectMany (a => a.GetTypes ()).Where (t => t.IsSubclassOf (typeof (PropertyDrawer))).ToArray ();
			SerializedProperty property = new SerializedProperty { serializedObject = new SerializedObject { targetObject = target } };
			GUI.clicked = clickedButton;
			float y = 0;
			try {
				foreach (FieldInfo f in target.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					foreach (PropertyAttribute a in f.GetCustomAttributes<PropertyAttribute> (true))
						foreach (Type t in drawers.Where (d => d.GetCustomAttribute<CustomPropertyDrawer> ().type == a.GetType ())) {
							PropertyDrawer drawer = (PropertyDrawer)Activator.CreateInstance (t);
							drawer.attribute = a;
							drawer.OnGUI (new Rect (0, y += 18, 320, 16), property, new GUIContent ());
						}
			} finally {
				GUI.clicked = null;
			}
		}
	}
}
