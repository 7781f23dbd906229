// Stand-in for Unity's Gradient, AnimationCurve, KeyCode, LayerMask and inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey (Color color, float time) { this.color = color; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha, time;

		public GradientAlphaKey (float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	// Linear blend of its keys (sorted by time), clamped at the ends; white and opaque by default.
	[System.Serializable]
	public class Gradient
	{
		GradientColorKey[] c = { new GradientColorKey (Color.white, 0), new GradientColorKey (Color.white, 1) };
		GradientAlphaKey[] al = { new GradientAlphaKey (1, 0), new GradientAlphaKey (1, 1) };

		public GradientColorKey[] colorKeys { get { return (GradientColorKey[])c.Clone (); } set { c = (GradientColorKey[])value.Clone (); } }
		public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])al.Clone (); } set { al = (GradientAlphaKey[])value.Clone (); } }

		public void SetKeys (GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate (float t)
		{
			Color result = Blend (c.Length, i => c[i].time, i => c[i].color, t);
			result.a = Blend (al.Length, i => al[i].time, i => new Color (0, 0, 0, al[i].alpha), t).a;
			return result;
		}

		static Color Blend (int n, Func<int, float> time, Func<int, Color> value, float t)
		{
			for (int i = 1; i < n; i++)
				if (t < time (i))
					return Color.Lerp (value (i - 1), value (i), (t - time (i - 1)) / (time (i) - time (i - 1)));
			return value (n - 1);
		}
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe (float time, float value) : this (time, value, 0, 0) { }
		public Keyframe (float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	// Cubic Hermite between keys (sorted by time), clamped at the ends.
	[System.Serializable]
	public class AnimationCurve
	{
		Keyframe[] k = { };

		public AnimationCurve () { }
		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys { get { return (Keyframe[])k.Clone (); } set { k = (Keyframe[])value.Clone (); } }

		public static AnimationCurve Linear (float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve (new Keyframe (timeStart, valueStart, 0, s), new Keyframe (timeEnd, valueEnd, s, 0));
		}

		public static AnimationCurve EaseInOut (float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve (new Keyframe (timeStart, valueStart), new Keyframe (timeEnd, valueEnd));
		}

		public float Evaluate (float t)
		{
			if (k.Length == 0)
				return 0;
			if (t <= k[0].time)
				return k[0].value;
			for (int i = 1; i < k.Length; i++) {
				if (t < k[i].time) {
					Keyframe p = k[i - 1], q = k[i];
					float d = q.time - p.time, s = (t - p.time) / d, s2 = s * s, s3 = s2 * s;
					return (2 * s3 - 3 * s2 + 1) * p.value + (s3 - 2 * s2 + s) * p.outTangent * d
						+ (3 * s2 - 2 * s3) * q.value + (s3 - s2) * q.inTangent * d;
				}
			}
			return k[k.Length - 1].value;
		}
	}

	public enum KeyCode
	{
		/// <summary>
		/// Numbered from 0 in this order, so a cast to int gives other numbers than Unity's
		/// KeyCode, where for example Space is 32.
		/// </summary>
		None, Return, Escape, Space,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, LeftControl
	}

	public struct LayerMask
	{
		// Layer numbers by name; the host fills it.
		public static Dictionary<string, int> names = new Dictionary<string, int> ();

		public int value;

		public static int NameToLayer (string layerName)
		{
			int layer;
			// The table starts empty, so even "Default" gives -1 until the host adds it, where
			// Unity maps it to 0.
			return names.TryGetValue (layerName, out layer) ? layer : -1;
		}

		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }
	}

	public abstract class PropertyAttribute : Attribute { }
	/// <summary>
	/// The arguments are dropped; Unity's HeaderAttribute, SpaceAttribute and RangeAttribute keep
	/// them in public fields for the inspector.
	/// </summary>
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute (string header) { } }
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute (float height) { } }
	public class RangeAttribute : PropertyAttribute { public RangeAttribute (float min, float max) { } }
	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class ExecuteInEditMode : Attribute { }
}
