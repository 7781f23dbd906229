// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		/// <summary>
		/// In this stub ToString gives the bare name, while Unity adds the type in brackets after
		/// it.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)World.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)World.Clone(original, position, rotation);
		}
		public static void Destroy(Object obj, float t = 0) { if (!IsNull(obj)) World.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { World.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			// In this stub the root of whatever hierarchy holds the object is kept, while Unity
			// accepts only a root object, or a component on one, and otherwise warns and keeps
			// nothing.
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true, asset, keep;
		public string tag = "Untagged";
		int lay;
		// As in Unity, a layer outside 0..31 (NameToLayer's -1) is refused and the layer stays.
		public int layer { get { return lay; } set { if (value >= 0 && value < 32) lay = value; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			asset = World.makingAsset;
			if (!asset) World.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (value == active) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) World.Activation(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(transform is RectTransform)) {
				Transform old = transform;
				RectTransform rt = new RectTransform { gameObject = this };
				rt.CopyFrom(old);
				components[0] = rt;
				return rt;
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) World.Defaults(mb, 0);
			if (mb != null && !asset) {
				World.behaviours.Add(mb);
				if (activeInHierarchy && !World.building) World.Wake(mb);
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			foreach (GameObject go in transform.Subtree())
				if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			// In this stub inactive objects on the way up are searched too, while Unity's
			// GetComponentInParent by default returns only components on active objects.
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			// In this stub a name containing '/' is matched literally against object names, while
			// Unity reads it as a path through the hierarchy.
			return World.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && gameObject.activeInHierarchy) World.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return on && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public void Invoke(string method, float time) { World.invokes.Add(new World.Call { target = this, method = method, due = Time.time + time }); }
		public void CancelInvoke(string method) { World.invokes.RemoveAll(c => c.target == this && c.method == method); }
	}

	public class Transform : Component, System.Collections.IEnumerable
	{
		Vector3 pos, euler, scale = Vector3.one;
		Transform up;
		internal List<Transform> children = new List<Transform>();

		internal void CopyFrom(Transform t)
		{
			pos = t.pos; euler = t.euler; scale = t.scale; up = t.up; children = t.children;
			foreach (Transform c in children) c.up = this;
			if (up != null) up.children[up.children.IndexOf(t)] = this;
		}
		internal IEnumerable<GameObject> Subtree()
		{
			yield return gameObject;
			foreach (Transform c in children.ToArray())
				foreach (GameObject g in c.Subtree()) yield return g;
		}

		public Transform parent { get { return up; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 wp = position, we = eulerAngles, ws = lossyScale;
			bool was = gameObject.activeInHierarchy;
			if (up != null) up.children.Remove(this);
			up = p;
			if (p != null) {
				p.children.Add(this);
				if (p.gameObject.asset && !gameObject.asset) World.MakeAsset(gameObject);
			}
			if (worldPositionStays) {
				position = wp; eulerAngles = we;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				scale = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
			}
			if (was != gameObject.activeInHierarchy && !gameObject.asset) World.Activation(gameObject, !was);
		}
		public Transform root { get { return up == null ? this : up.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		/// <summary>
		/// In this stub only direct children are matched by name, while Unity's Find also follows a
		/// '/' path down through grandchildren.
		/// </summary>
		public Transform FindChild(string n) { return children.FirstOrDefault(c => c.name == n); }
		public System.Collections.IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 localPosition { get { return pos; } set { pos = value; } }
		public Vector3 localEulerAngles { get { return euler; } set { euler = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		public Vector3 lossyScale
		{
			get {
				Vector3 p = up == null ? Vector3.one : up.lossyScale;
				return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
			}
		}
		public Vector3 eulerAngles
		{
			get { return up == null ? euler : Norm(up.eulerAngles + euler); }
			set { euler = up == null ? value : Norm(value - up.eulerAngles); }
		}
		static Vector3 Norm(Vector3 e) { return new Vector3(Repeat(e.x), Repeat(e.y), Repeat(e.z)); }
		static float Repeat(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
		public Quaternion rotation
		{
			get { Vector3 e = eulerAngles; return Quaternion.Euler(e.x, e.y, e.z); }
			set { eulerAngles = value.eulerAngles; }
		}
		public Vector3 position
		{
			get { return up == null ? pos : up.TransformPoint(pos); }
			set { pos = up == null ? value : up.InverseTransformPoint(value); }
		}
		/// <summary>
		/// In this stub forward is always world z, while Unity turns it with the object's rotation.
		/// </summary>
		public Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			// In this stub only the z angle turns the point, as in a flat 2D scene, and
			// InverseTransformPoint does the same; Unity applies the full 3D rotation in both.
			float a = eulerAngles.z * Mathf.Deg2Rad, x = p.x * s.x, y = p.y * s.y;
			Vector3 o = position;
			return new Vector3(o.x + x * Mathf.Cos(a) - y * Mathf.Sin(a), o.y + x * Mathf.Sin(a) + y * Mathf.Cos(a), o.z + p.z * s.z);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, o = position;
			float a = -eulerAngles.z * Mathf.Deg2Rad, x = p.x - o.x, y = p.y - o.y;
			return new Vector3((x * Mathf.Cos(a) - y * Mathf.Sin(a)) / s.x, (x * Mathf.Sin(a) + y * Mathf.Cos(a)) / s.y, (p.z - o.z) / s.z);
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			// In this stub only the sign of axis.z is used, so every turn is about the z axis
			// through point, while Unity rotates about any axis given.
			float a = angle * Mathf.Deg2Rad * Mathf.Sign(axis.z), x = position.x - point.x, y = position.y - point.y;
			position = new Vector3(point.x + x * Mathf.Cos(a) - y * Mathf.Sin(a), point.y + x * Mathf.Sin(a) + y * Mathf.Cos(a), position.z);
			Vector3 e = eulerAngles;
			eulerAngles = new Vector3(e.x, e.y, e.z + angle * Mathf.Sign(axis.z));
		}
	}

	public sealed class RectTransform : Transform { }

	// The world: every scene object, the messages sent to behaviours, invokes and pending destroys.
	internal static class World
	{
		internal class Call { public MonoBehaviour target; public string method; public float due; }
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Call> invokes = new List<Call>();
		internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static bool building, makingAsset, editMode;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Method(Type t, string name)
		{
			string key = t.FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				for (Type b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
					m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				methods[key] = m;
			}
			return m;
		}

		internal static void Send(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m == null) return;
			ParameterInfo[] ps = m.GetParameters();
			try {
				m.Invoke(b, ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
		}

		internal static void Activation(GameObject go, bool on)
		{
			if (building || go.asset) return;
			foreach (GameObject g in go.transform.Subtree().ToList()) {
				if (on != g.activeInHierarchy) continue;
				foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>()) {
					if (on) Wake(b);
					else if (b.enabled && b.awoken) Send(b, "OnDisable");
				}
			}
		}

		internal static void MakeAsset(GameObject go)
		{
			foreach (GameObject g in go.transform.Subtree()) {
				g.asset = true;
				objects.Remove(g);
				behaviours.RemoveAll(b => b.gameObject == g);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = (Component)obj;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken) {
					if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
					Send(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				behaviours.Remove(mb);
				return;
			}
			List<GameObject> tree = go.transform.Subtree().ToList();
			foreach (GameObject g in tree)
				foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
					if (b.awoken && b.enabled && g.activeInHierarchy) Send(b, "OnDisable");
			foreach (GameObject g in tree)
				foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
					if (b.awoken) Send(b, "OnDestroy");
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			foreach (GameObject g in tree) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
				objects.Remove(g);
			}
			behaviours.RemoveAll(b => b.destroyed);
			invokes.RemoveAll(c => c.target.destroyed);
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasBuilding = building;
			building = true;
			GameObject copy = CloneTree(src, null, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			copy.name = src.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			building = wasBuilding;
			if (copy.activeInHierarchy) Activation(copy, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
			map[src] = go;
			if (src.transform is RectTransform) go.AddComponent<RectTransform>();
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localEulerAngles = src.transform.localEulerAngles;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (Component c in src.components.Skip(1).ToList()) {
				Component n = go.AddComponent(c.GetType());
				map[c] = n;
				Behaviour sb = c as Behaviour;
				if (sb != null) ((Behaviour)n).enabled = sb.enabled;
			}
			foreach (Transform child in src.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
				&& !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		// Fields a scene file would hold are never null there: strings, lists, arrays and serializable classes.
		internal static void Defaults(object o, int depth)
		{
			for (Type t = o.GetType(); depth < 4 && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					Type ft = f.FieldType;
					if (!Serialized(f) || f.GetValue(o) != null || typeof(Object).IsAssignableFrom(ft)) continue;
					object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
						: ft.IsSerializable && ft.IsClass && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : null;
					if (v != null && !(v is string) && !ft.IsArray) Defaults(v, depth + 1);
					if (v != null) f.SetValue(o, v);
				}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			bool own = from.GetType().Assembly == typeof(World).Assembly;
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (own ? !f.IsStatic && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) : Serialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : v; }
			Type t = v.GetType();
			if (t.IsArray) {
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				System.Collections.IList l = (System.Collections.IList)v, n = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (object e in l) n.Add(CopyValue(e, map));
				return n;
			}
			if (t.IsValueType && t.Assembly == typeof(World).Assembly) return v;
			if (!t.IsSerializable && t.Assembly != typeof(World).Assembly) return v;
			object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
			CopyFields(v, copy, map);
			return copy;
		}

		static void Each(string message, Func<MonoBehaviour, bool> when)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.isActiveAndEnabled && when(b)) Send(b, message);
		}

		static void StartPending()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.started && b.awoken && b.isActiveAndEnabled && (!editMode || Runs(b))) { b.started = true; Send(b, "Start"); }
		}

		static bool Runs(MonoBehaviour b) { return b.GetType().IsDefined(typeof(ExecuteInEditMode), true); }

		internal static void Frame(float dt)
		{
			Time.Advance(dt);
			Input.Advance();
			StartPending();
			if (editMode) { Each("Update", Runs); return; }
			Time.fixedAccumulator += Time.deltaTime;
			while (Time.fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0) {
				Time.fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixed = true;
				Each("FixedUpdate", b => b.started);
				Physics2D.Step();
				Time.inFixed = false;
			}
			StartPending();
			Each("Update", b => b.started);
			foreach (Call c in invokes.Where(c => c.due <= Time.time).OrderBy(c => c.due).ToList()) {
				if (!invokes.Remove(c) || c.target.destroyed) continue;
				MethodInfo m = Method(c.target.GetType(), c.method);
				if (m == null) Debug.Log("Trying to Invoke method: " + c.target.GetType().Name + "." + c.method + " couldn't be called.");
				else Send(c.target, c.method);
			}
			Each("LateUpdate", b => b.started);
			GUI.labels.Clear();
			Each("OnGUI", b => b.started);
			foreach (KeyValuePair<Object, float> d in destroys.Where(d => d.Value <= Time.time).ToList()) {
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
			SceneManagement.SceneManager.Pending();
		}
	}
}
