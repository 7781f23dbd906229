// Stand-in for the Unity player loop and services: Time, Input, Application, scenes, Resources, PlayerPrefs, Debug, and the host's handle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// The one handle the example and the tests use to play the engine's part.
	public static class Host
	{
		public static float frameTime = 1f / 60f;
		public static List<Exception> errors = new List<Exception>();

		public static void Reset()
		{
			foreach (GameObject go in World.objects.Where(g => g.transform.parent == null).ToList()) World.DestroyNow(go);
			World.objects.Clear(); World.behaviours.Clear(); World.invokes.Clear(); World.destroys.Clear();
			World.editMode = World.building = World.makingAsset = false;
			Time.Reset(); Input.keys.Clear(); Input.last.Clear(); Input.axes.Clear();
			SceneManager.scenes.Clear(); SceneManager.loading = null; SceneManager.additive.Clear(); Resources.prefabs.Clear();
			Physics2D.Reset(); PlayerPrefs.Reset(null); AudioListener.volume = 1; errors.Clear();
			Random.InitState(0);
		}

		// Builds objects as a scene does: the builder sets their fields, then they wake together.
		public static void Build(Action build)
		{
			List<GameObject> before = World.objects.ToList();
			World.building = true;
			try { build(); } finally { World.building = false; }
			foreach (GameObject go in World.objects.Except(before).Where(g => g.transform.parent == null || before.Contains(g.transform.parent.gameObject)).ToList())
				if (go.activeInHierarchy) World.Activation(go, true);
		}

		public static GameObject Prefab(string name)
		{
			World.makingAsset = true;
			try { return new GameObject(name); } finally { World.makingAsset = false; }
		}
		public static void RegisterPrefab(string name, GameObject prefab) { Resources.prefabs[name] = prefab; }
		public static void RegisterScene(string name, Action build) { SceneManager.scenes[name] = build; }
		public static void LoadScene(string name) { Application.LoadLevel(name); SceneManager.Pending(); }
		public static void LoadPrefs(string file) { PlayerPrefs.Reset(file); }

		public static void Frame() { World.Frame(frameTime); }
		public static void Run(float seconds) { for (float t = 0; t < seconds - 1e-5f; t += frameTime) Frame(); }
		public static void EditModeStep()
		{
			World.editMode = true;
			try { World.Frame(0); } finally { World.editMode = false; }
		}
		public static void Press(KeyCode key) { Input.keys.Add(key); }
		public static void Release(KeyCode key) { Input.keys.Remove(key); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static T[] FindAll<T>() { return World.objects.SelectMany(g => g.GetComponents<T>()).ToArray(); }
	}

	public static class Time
	{
		internal static bool inFixed;
		internal static float fixedAccumulator, scaledDelta, unscaledDelta;
		public static float timeScale = 1, fixedDeltaTime = 0.02f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Advances only with the frames the host runs, so it stands still within a frame however
		/// long the code takes, whereas Unity's realtimeSinceStartup reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDelta = dt;
			scaledDelta = dt * timeScale;
			time += scaledDelta;
			unscaledTime += dt;
		}
		internal static void Reset()
		{
			time = unscaledTime = fixedAccumulator = scaledDelta = unscaledDelta = 0;
			frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; inFixed = false;
		}
	}

	public static class Input
	{
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(), now = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static void Advance() { last = now; now = new HashSet<KeyCode>(keys); }
		public static bool GetKey(KeyCode key) { return now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !last.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !now.Contains(key) && last.Contains(key); }
		/// <summary>
		/// An axis the host never set gives 0 here, whereas Unity throws an ArgumentException for
		/// an axis that is not set up in its input settings.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	public static class Application
	{
		public static bool isPlaying { get { return !World.editMode; } }
		public static void LoadLevel(string name) { SceneManager.loading = name; }
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			SceneManager.additive.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}
	}

	public static class Resources
	{
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		public static Object Load(string name) { GameObject p; return prefabs.TryGetValue(name, out p) ? p : null; }
	}

	// Keeps values in memory and, where the host names a file, in that file (one "key=value" line each).
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;
		internal static void Reset(string path)
		{
			file = path;
			values = path != null && File.Exists(path)
				? File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
				: new Dictionary<string, string>();
		}
		public static int GetInt(string key, int defaultValue = 0) { string v; return values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
		public static void SetInt(string key, int value)
		{
			values[key] = value.ToString();
			// Rewrites the whole file on every SetInt, while Unity writes PlayerPrefs to disk only
			// on Save or when the application quits.
			if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogException(Exception e) { Host.errors.Add(e); Console.Error.WriteLine(e); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string loading;
		internal static List<KeyValuePair<string, AsyncOperation>> additive = new List<KeyValuePair<string, AsyncOperation>>();

		// Runs at the end of a frame: a level load replaces the scene, additive loads join it.
		internal static void Pending()
		{
			if (loading != null) {
				string name = loading;
				loading = null;
				foreach (GameObject go in World.objects.Where(g => g.transform.parent == null && !g.keep).ToList()) World.DestroyNow(go);
				World.destroys.RemoveAll(d => d.Key == null);
				Host.Build(scenes[name]);
			}
			foreach (KeyValuePair<string, AsyncOperation> load in additive.ToList()) {
				additive.Remove(load);
				Host.Build(scenes[load.Key]);
				load.Value.isDone = true;
			}
		}
	}
}
