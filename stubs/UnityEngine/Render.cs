// Stand-in for Unity's renderers, camera, audio, UI, GUI and events: plain holders of the values the code sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect;
		public float pixelsPerUnit = 100;
		// A blank sprite of the given size in pixels: the art.
		public static Sprite Blank(float width, float height) { return new Sprite { rect = new Rect(0, 0, width, height) }; }
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public int sortingOrder;
		public string sortingLayerName = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5, startWidth = 1, endWidth = 1;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
	}

	public class TextMesh : Component
	{
		public string text;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, aspect = 16f / 9f;
		public static Camera main
		{
			get {
				foreach (Camera c in Host.FindAll<Camera>())
					if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1, pitch = 1;
		public bool isPlaying { get; private set; }
		public bool paused { get; private set; }
		public void Play() { isPlaying = true; paused = false; }
		public void Stop() { isPlaying = false; paused = false; }
		public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
		public void UnPause() { if (paused) Play(); }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AudioReverbZone : Behaviour { }

	public class Canvas : Behaviour { }

	public static class Screen
	{
		/// <summary>
		/// These are fixed at 1920 by 1080 and can be assigned here, whereas Unity's Screen.width
		/// and Screen.height are read-only and report the real screen.
		/// </summary>
		public static int width = 1920, height = 1080;
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	public enum TextAnchor { UpperLeft }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		// This frame's labels, for the host to read.
		public static List<string> labels = new List<string>();
		/// <summary>
		/// Position and style are ignored and only the text is recorded, where Unity would draw the
		/// label.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
		// The button the host clicks, by its text.
		internal static string clicked;
		public static bool Button(Rect position, string text) { return text == clicked; }
	}

	public class GUIContent { }
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
		public string text;
		public Color color = Color.white;
	}

	public class Outline : Behaviour
	{
		public Color effectColor = Color.black;
	}
}

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized]
		List<Action> listeners = new List<Action>();
		public void AddListener(Action call) { listeners.Add(call); }
		public void RemoveListener(Action call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
	}
}
