// Stand-in for the Unity engine: objects, components, lifecycle, coroutines, scenes, input, saves, and the host that runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
	public class Object {
		string nm;
		internal bool dead;
		public virtual string name { get { return nm; } set { nm = value; } }

		// a destroyed object equals null
		public static bool operator ==(Object a, Object b) {
			bool x = (object)a == null || a.dead, y = (object)b == null || b.dead;
			return x || y ? x && y : (object)a == b;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static T Instantiate<T>(T original) where T : Object { return Host.Copy(original, null, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Host.Copy(original, position, rotation); }
		public static void Destroy(Object obj) { Host.doomed.Add(obj); }
	}

	public sealed class GameObject : Object {
		internal List<Component> comps = new List<Component>();
		internal bool active = true, sleeping, prefab;
		public Transform transform;

		public GameObject(string name = "New Game Object") {
			this.name = name;
			// Every object gets a RectTransform here, where Unity gives a plain Transform to
			// objects not made for UI.
			transform = new RectTransform();
			Add(transform);
			Host.all.Add(this);
			if (Host.hold > 0) {
				sleeping = true;
				Host.pending.Add(this);
			}
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.p == null || transform.p.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			Host.WakeTree(this);
		}

		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Add(c);
			Host.Wake(this);
			return c;
		}

		internal void Add(Component c) {
			c.gameObject = this;
			comps.Add(c);
		}

		public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() {
			List<T> r = new List<T>();
			Collect(r);
			return r.ToArray();
		}

		void Collect<T>(List<T> r) {
			if (!activeInHierarchy) return;
			r.AddRange(comps.OfType<T>());
			foreach (Transform t in transform.kids) t.gameObject.Collect(r);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool got = false;
			if (activeInHierarchy)
				foreach (MonoBehaviour c in comps.OfType<MonoBehaviour>().ToArray()) {
					MethodInfo m = Host.Find(c.GetType(), methodName);
					if (m == null) continue;
					got = true;
					Host.Call(c, m, m.GetParameters().Length > 0 ? new[] { value } : null);
				}
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component {
		bool en = true;
		public bool enabled {
			get { return en; }
			set { en = value; Host.Wake(gameObject); }
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoke, on, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.Run(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Host.Find(GetType(), methodName).Invoke(this, null)); }
		public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.Later { m = this, name = methodName, t = Time.time + time }); }
		public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(l => l.m == this && l.name == methodName); }
	}

	public sealed class Coroutine {
		internal MonoBehaviour m;
		internal Stack<IEnumerator> st = new Stack<IEnumerator>();
		internal float until;
		internal Coroutine wait;
		internal int frame;
		internal bool done;
	}

	public class WaitForSeconds {
		internal float s;
		public WaitForSeconds(float seconds) { s = seconds; }
	}

	public class Transform : Component, IEnumerable {
		internal Transform p;
		internal List<Transform> kids = new List<Transform>();
		/// <summary>
		/// A plain world value: unlike Unity, moving a parent does not move its children, and there
		/// is no localPosition.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return p; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }

		public void SetParent(Transform parent) {
			if (p != null) p.kids.Remove(this);
			p = parent;
			if (p != null) p.kids.Add(this);
			Host.WakeTree(gameObject);
		}

		public void SetAsLastSibling() {
			if (p == null) return;
			p.kids.Remove(this);
			p.kids.Add(this);
		}

		// a copy, so children can be destroyed while enumerating
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition, sizeDelta, anchorMin, anchorMax, offsetMin, offsetMax;
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float drag, gravityScale = 1f;
		/// <summary>
		/// No mass or physics step: Force adds force times this frame's deltaTime to velocity at
		/// once and Impulse adds force itself, while Unity divides both by mass and applies them in
		/// its next physics step.
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime; }
	}

	public enum ForceMode2D { Force, Impulse }

	public class Renderer : Component {
		public Bounds bounds;
		public Material material = new Material();
		public string sortingLayerName;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class Material : Object {
		public Color color = Color.white;
	}

	public class Sprite : Object {
		public static Sprite Create(string name) { return new Sprite { name = name }; }
	}

	public class AudioClip : Object {
		public static AudioClip Create(string name) { return new AudioClip { name = name }; }
	}

	// no sound
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public void Play() { }
		public void Stop() { }
		public void PlayDelayed(float delay) { }
	}

	public class ParticleSystem : Component {
		public void Emit(int count) { }
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
		public bool interactable = true;
	}

	public class AsyncOperation {
		public float progress;
		public bool isDone, allowSceneActivation = true;
		internal int scene;
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum ThreadPriority { Low }
	public enum KeyCode { Escape = 27 }
	public enum TouchPhase { Began }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspectorAttribute : Attribute { }

	public static class Time {
		public static float deltaTime, time;
	}

	public static class Screen {
		/// <summary>
		/// Fixed numbers, where Unity reports the real display.
		/// </summary>
		public const int width = 640, height = 960;
		public const float dpi = 160f;
	}

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input {
		internal static HashSet<object> now = new HashSet<object>(), next = new HashSet<object>();
		public static Vector3 mousePosition;
		public static bool touchSupported { get { return false; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }
		/// <summary>
		/// Presses come only from Host.PressMouse and Host.PressKey and read true for exactly the
		/// next Step, with no device input as in Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return now.Contains(button); }
		public static bool GetKeyDown(KeyCode key) { return now.Contains(key); }
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class Application {
		public static bool quitRequested;
		public static ThreadPriority backgroundLoadingPriority;
		public static string persistentDataPath {
			get {
				string p = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Only sets quitRequested, and the process keeps running, where a built Unity player would
		/// quit.
		/// </summary>
		public static void Quit() { quitRequested = true; }
		public static void OpenURL(string url) { Console.WriteLine(url); }
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier { get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; } }
	}

	// one file of lines "type<TAB>key<TAB>value", key and value escaped
	public static class PlayerPrefs {
		static Dictionary<string, object> d;
		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> D {
			get {
				if (d == null) {
					d = new Dictionary<string, object>();
					if (File.Exists(file))
						foreach (string l in File.ReadAllLines(file)) {
							string[] p = l.Split('\t');
							string v = Uri.UnescapeDataString(p[2]);
							d[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
						}
				}
				return d;
			}
		}

		static T Get<T>(string key, T def) {
			object v;
			return D.TryGetValue(key, out v) && v is T ? (T)v : def;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { D[key] = value; }
		public static void SetFloat(string key, float value) { D[key] = value; }
		public static void SetString(string key, string value) { D[key] = value; }
		public static bool HasKey(string key) { return D.ContainsKey(key); }

		/// <summary>
		/// Only this writes the file; Unity also saves PlayerPrefs when the application quits,
		/// which this stub does not.
		/// </summary>
		public static void Save() {
			File.WriteAllLines(file, D.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}
	}

	// The host's part: scenes, frames and input, for the start and the tests.
	public static class Host {
		internal class Later {
			public MonoBehaviour m;
			public string name;
			public float t;
		}

		internal static List<GameObject> all = new List<GameObject>(), pending = new List<GameObject>();
		internal static List<Object> doomed = new List<Object>();
		internal static List<Coroutine> cos = new List<Coroutine>();
		internal static List<Later> invokes = new List<Later>();
		internal static int hold, frame;
		static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static AsyncOperation loading;

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }
		public static void Start() { Build(0); }
		public static void MakePrefab(GameObject go) { go.prefab = true; }

		public static void PressMouse(int button, Vector2 pos) {
			Input.next.Add(button);
			Input.mousePosition = pos;
		}

		public static void PressKey(KeyCode key) { Input.next.Add(key); }

		public static bool Press(Button b) {
			if (!b.gameObject.activeInHierarchy || !b.interactable) return false;
			for (Transform t = b.transform; t != null; t = t.p) {
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable) return false;
			}
			Try(b.onClick.Invoke);
			return true;
		}

		public static void PointerDown(GameObject go) {
			foreach (IPointerDownHandler h in go.comps.OfType<IPointerDownHandler>().ToArray())
				Try(() => h.OnPointerDown(new PointerEventData()));
		}

		public static List<GameObject> Roots() { return all.Where(g => !g.dead && !g.prefab && g.transform.p == null).ToList(); }

		public static void Step(float dt) {
			Time.deltaTime = dt;
			Time.time += dt;
			frame++;
			Input.now = Input.next;
			Input.next = new HashSet<object>();

			GameObject[] gs = all.ToArray();
			foreach (GameObject g in gs)
				foreach (MonoBehaviour m in g.comps.OfType<MonoBehaviour>().ToArray())
					if (m.on && !m.started) {
						m.started = true;
						Call(m, "Start");
					}
			foreach (GameObject g in gs)
				foreach (MonoBehaviour m in g.comps.OfType<MonoBehaviour>().ToArray())
					if (m.on && m.started) Call(m, "Update");

			foreach (Coroutine c in cos.ToArray())
				if (!c.done && c.frame != frame && Time.time >= c.until && (c.wait == null || c.wait.done)) Resume(c);
			cos.RemoveAll(c => c.done);
			// an invoke cancelled by an earlier one this frame is gone from the list and does not run
			foreach (Later l in invokes.ToArray())
				if (Time.time >= l.t && invokes.Remove(l) && !l.m.dead) Call(l.m, l.name);

			// Physics runs once a frame after Update and coroutines, using the frame's dt, with
			// gravity, drag and movement but no collisions; Unity runs 2D physics before Update on
			// its own fixed timestep.
			foreach (GameObject g in all.ToArray())
				if (Live(g) && g.activeInHierarchy)
					foreach (Rigidbody2D b in g.comps.OfType<Rigidbody2D>()) {
						b.velocity += new Vector2(0, -9.81f * b.gravityScale * dt);
						b.velocity *= 1f / (1f + b.drag * dt);
						b.transform.position += (Vector3)(b.velocity * dt);
					}

			Object[] d = doomed.ToArray();
			doomed.Clear();
			foreach (Object o in d) Kill(o);
			all.RemoveAll(g => g.dead);

			if (loading == null) return;
			// As in Unity, progress stops at 0.9 until allowSceneActivation is true; here it
			// climbs 0.3 a Step, so from 0 it reads 0.3, 0.6 and 0.9 after three Steps and the
			// scene switches in the fourth at the earliest.
			if (loading.progress < 0.9f)
				loading.progress = Math.Min(loading.progress + 0.3f, 0.9f);
			else if (loading.allowSceneActivation) {
				AsyncOperation op = loading;
				loading = null;
				// Every root that is not a prefab is destroyed; this stub has no DontDestroyOnLoad
				// to keep objects across scenes as Unity does.
				foreach (GameObject g in Roots()) Kill(g);
				all.RemoveAll(g => g.dead);
				Build(op.scene);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		internal static AsyncOperation Load(int index) { return loading = new AsyncOperation { scene = index }; }

		static void Build(int index) {
			hold++;
			scenes[index]();
			Release();
		}

		// objects made while held wake together once the last hold ends
		static void Release() {
			if (--hold > 0) return;
			GameObject[] w = pending.ToArray();
			pending.Clear();
			foreach (GameObject g in w) g.sleeping = false;
			foreach (GameObject g in w) Wake(g);
		}

		static bool Live(GameObject g) {
			Transform t = g.transform;
			while (t.p != null) t = t.p;
			return !g.dead && !g.sleeping && !t.gameObject.prefab;
		}

		// brings each script of the object in line with its activeInHierarchy and enabled
		internal static void Wake(GameObject g) {
			if (!Live(g)) return;
			foreach (MonoBehaviour m in g.comps.OfType<MonoBehaviour>().ToArray()) {
				if (m.dead) continue;
				if (g.activeInHierarchy && !m.awoke) {
					m.awoke = true;
					Call(m, "Awake");
				}
				bool act = g.activeInHierarchy, on = act && m.enabled && !m.dead;
				if (on && !m.on) {
					m.on = true;
					Call(m, "OnEnable");
				} else if (!on && m.on) {
					m.on = false;
					if (!act) StopAll(m);
					Call(m, "OnDisable");
				}
			}
		}

		internal static void WakeTree(GameObject g) {
			Wake(g);
			foreach (Transform t in g.transform.kids.ToArray()) WakeTree(t.gameObject);
		}

		static void Kill(Object o) {
			if (o.dead) return;
			GameObject g = o as GameObject;
			if (g == null) {
				End((Component)o);
				((Component)o).gameObject.comps.Remove((Component)o);
				return;
			}
			if (g.transform.p != null) g.transform.p.kids.Remove(g.transform);
			KillTree(g);
		}

		static void KillTree(GameObject g) {
			foreach (Component c in g.comps.ToArray()) End(c);
			g.dead = true;
			foreach (Transform t in g.transform.kids.ToArray()) KillTree(t.gameObject);
		}

		static void End(Component c) {
			MonoBehaviour m = c as MonoBehaviour;
			if (m != null) {
				StopAll(m);
				if (m.on) {
					m.on = false;
					Call(m, "OnDisable");
				}
				if (m.awoke) Call(m, "OnDestroy");
			}
			c.dead = true;
		}

		internal static MethodInfo Find(Type t, string n) {
			MethodInfo m;
			if (!methods.TryGetValue((t, n), out m)) {
				for (Type b = t; m == null && b != null; b = b.BaseType)
					m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == n && x.GetParameters().Length < 2);
				methods[(t, n)] = m;
			}
			return m;
		}

		static void Call(object o, string n) {
			MethodInfo m = Find(o.GetType(), n);
			if (m != null) Call(o, m, null);
		}

		// as Unity, an exception in a script is logged and the frame goes on
		internal static void Call(object o, MethodInfo m, object[] args) { Try(() => m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, args, null)); }

		static void Try(Action a) {
			try {
				a();
			} catch (Exception e) {
				Debug.LogError(e);
			}
		}

		internal static Coroutine Run(MonoBehaviour m, IEnumerator e) {
			if (!m.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + m.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m = m };
			c.st.Push(e);
			cos.Add(c);
			Resume(c);
			return c;
		}

		// runs the coroutine up to its next yield
		static void Resume(Coroutine c) {
			c.frame = frame;
			c.until = 0;
			c.wait = null;
			while (c.st.Count > 0) {
				IEnumerator e = c.st.Peek();
				bool more;
				try {
					more = e.MoveNext();
				} catch (Exception x) {
					Debug.LogError(x);
					break;
				}
				if (!more) {
					c.st.Pop();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator) {
					c.st.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).s;
				c.wait = y as Coroutine;
				return;
			}
			c.done = true;
		}

		static void StopAll(MonoBehaviour m) {
			foreach (Coroutine c in cos)
				if (c.m == m) c.done = true;
		}

		// a copy of the object's tree; references inside the tree point at the copies
		internal static T Copy<T>(T o, Vector3? pos, Quaternion rot) where T : Object {
			GameObject src = o as GameObject ?? ((Component)(Object)o).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			hold++;
			GameObject r = Clone(src, map);
			r.name = src.name + "(Clone)";
			if (pos != null) {
				r.transform.position = pos.Value;
				r.transform.rotation = rot;
			}
			// Unlike Unity, which copies only serialized fields, every instance field declared by
			// the component's own types is copied, private and non-serialized ones included;
			// fields of Transform and MonoBehaviour are skipped, so position comes from Clone and
			// lifecycle flags start fresh.
			foreach (KeyValuePair<object, object> kv in map)
				if (kv.Key is Component)
					for (Type t = kv.Key.GetType(); t != typeof(Component); t = t.BaseType)
						if (t != typeof(Transform) && t != typeof(MonoBehaviour))
							foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
								f.SetValue(kv.Value, Dup(f.GetValue(kv.Key), map));
			Release();
			return (T)map[o];
		}

		static GameObject Clone(GameObject g, Dictionary<object, object> map) {
			GameObject c = new GameObject(g.name) { active = g.active };
			Transform a = g.transform, b = c.transform;
			map[g] = c;
			map[a] = b;
			b.position = a.position;
			b.rotation = a.rotation;
			b.localScale = a.localScale;
			foreach (Component x in g.comps)
				if (!(x is Transform)) {
					Component y = (Component)Activator.CreateInstance(x.GetType(), true);
					c.Add(y);
					map[x] = y;
				}
			foreach (Transform t in a.kids) {
				Transform k = Clone(t.gameObject, map).transform;
				k.p = b;
				b.kids.Add(k);
			}
			return c;
		}

		static object Dup(object v, Dictionary<object, object> map) {
			object r;
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
			if (v is Object) return map.TryGetValue(v, out r) ? r : v;
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				if (a.Rank == 1)
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) != null && map.TryGetValue(a.GetValue(i), out r)) a.SetValue(r, i);
				return a;
			}
			if (v is IList) {
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in (IList)v) n.Add(x != null && map.TryGetValue(x, out r) ? r : x);
				return n;
			}
			// Any other reference object is copied shallowly, so objects nested inside it stay
			// shared with the original, where Unity's serialization copies serializable classes in
			// full.
			return clone.Invoke(v, null);
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Host.Load(sceneBuildIndex); }
	}
}
