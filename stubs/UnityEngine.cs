// Stand-in for the Unity engine (UnityEngine): objects, components and a small frame loop that runs the game's scripts as Unity runs them. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;
		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives the bare name; Unity's Object.ToString adds the type in parentheses after it.
		/// </summary>
		public override string ToString() { return name; }
		internal Object Copy() { return (Object)MemberwiseClone(); }
		/// <summary>
		/// Destruction happens at once, and a component is only flagged, with no OnDisable or
		/// OnDestroy; Unity waits until after the current Update loop and sends those messages.
		/// </summary>
		public static void Destroy(Object o) { Engine.Destroy(o); }
		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Awake and OnEnable of the copy already ran inside Engine.Instantiate, so they see
			// the original's position; Unity places the copy before Awake runs.
			Object clone = Engine.Instantiate(original);
			Transform t = clone is GameObject g ? g.transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public Transform transform;
		internal bool active = true, asset;
		internal List<Component> components = new List<Component>();

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Engine.objects.Add(this);
			AddComponent(typeof(Transform));
			foreach (Type type in types) AddComponent(type);
		}
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy && !Engine.loading && !asset) Engine.Wake(this, value);
		}
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is Transform t) transform = t;
			if (c is MonoBehaviour b && !Engine.loading && !asset && activeInHierarchy) Engine.Wake(b, true);
			return c;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		/// <summary>
		/// A destroyed component stays in components, so it can still be returned here, ahead of a
		/// live one of the same type; Unity removes it from the object.
		/// </summary>
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			object[] args = value == null ? new object[0] : new[] { value };
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) received |= Engine.Call(b, method, args);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		/// <summary>
		/// Matches whole names only; Unity's Find also takes a path of names separated by slashes.
		/// </summary>
		public static GameObject Find(string name) { return Engine.Live().FirstOrDefault(o => o.name == name); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().Where(o => o.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localEulerAngles, localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// The local position is kept, so the world position moves with the new parent;
				// Unity's parent setter keeps the world position instead.
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}
		public Vector3 position
		{
			// Adds only the parent's position; Unity also applies the parent's rotation and scale.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class Coroutine { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); return new Coroutine(); }
		public Coroutine StartCoroutine(string method, object value = null)
		{
			Engine.Call(this, method, value == null ? new object[0] : new[] { value });
			return new Coroutine();
		}
		public void StopAllCoroutines() { Engine.Stop(r => r.owner == this); }
		public void Invoke(string method, float time) { Engine.timers.Add(new Engine.Timer { owner = this, method = method, at = Engine.time + time }); }
		public void InvokeRepeating(string method, float time, float repeatRate)
		{
			Engine.timers.Add(new Engine.Timer { owner = this, method = method, at = Engine.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { Engine.timers.RemoveAll(t => t.owner == this); }
		public static void print(object message) { Debug.Log(message); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	// The stand-in's own loop: the host builds each scene through buildScene and advances time with Frame.
	public static class Engine
	{
		public class Routine { public MonoBehaviour owner; public IEnumerator it; public object wait; public float until; public int frame; public bool stopped; }
		public class Timer { public MonoBehaviour owner; public string method; public float at, repeat; }
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Action> later = new List<Action>();
		public static string[] levels;
		public static Action<string> buildScene;
		public static float time;
		public static int frame, pendingLevel = -1;
		internal static bool loading;

		public static void Reset()
		{
			Unload();
			later.Clear();
			PlayerPrefs.DeleteAll();
			GUI.pressed = null;
			Input.mouseUp = false;
			Input.keys.Clear();
		}

		public static IEnumerable<GameObject> Live() { return objects.Where(o => !o.asset && o.activeInHierarchy).ToList(); }

		static IEnumerable<MonoBehaviour> Behaviours() { return Live().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList(); }

		static bool Running(MonoBehaviour b) { return b.enabled && b.gameObject.activeInHierarchy; }

		// Runs action on the next frame, as the plug-ins and the network answer.
		public static void Later(Action action) { later.Add(action); }

		// Sends a callback to every active behaviour that has it, as Photon does.
		public static void Broadcast(string method, params object[] args)
		{
			foreach (MonoBehaviour b in Behaviours()) if (b.gameObject.activeInHierarchy) Call(b, method, args);
		}

		public static void Frame(float deltaTime)
		{
			frame++;
			time += deltaTime;
			List<Action> now = later.ToList();
			later.Clear();
			foreach (Action a in now) Guard(a);
			foreach (MonoBehaviour b in Behaviours()) if (!b.started && Running(b)) { b.started = true; Call(b, "Start"); }
			// Only Start, Update and OnGUI are sent each frame; FixedUpdate and LateUpdate, which
			// Unity calls, are never sent.
			foreach (MonoBehaviour b in Behaviours()) if (b.started && Running(b)) Call(b, "Update");
			foreach (Routine r in routines.ToList())
			{
				if (r.stopped || r.frame >= frame) continue;
				// A yielded WaitForEndOfFrame resumes on the next frame after Update; Unity
				// resumes it at the end of the same frame.
				if (!r.owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (r.wait is WaitForSeconds ? time >= r.until : !(r.wait is WWW w) || w.isDone) Step(r);
			}
			foreach (Timer t in timers.ToList())
			{
				if (!timers.Contains(t) || time < t.at) continue;
				if (t.owner.destroyed) { timers.Remove(t); continue; }
				if (t.repeat > 0) t.at += t.repeat; else timers.Remove(t);
				Call(t.owner, t.method);
			}
			// OnGUI is sent once a frame; Unity calls it for each GUI event, usually several times
			// a frame.
			foreach (MonoBehaviour b in Behaviours()) if (b.started && Running(b)) Call(b, "OnGUI");
			GUI.Show();
			if (pendingLevel >= 0) Load();
		}

		static void Load()
		{
			int index = pendingLevel;
			pendingLevel = -1;
			Unload();
			Application.loadedLevel = index;
			Debug.Log("[Unity] level loaded: " + levels[index]);
			loading = true;
			buildScene(levels[index]);
			loading = false;
			foreach (GameObject o in objects.Where(o => o.transform.parent == null && o.activeSelf && !o.asset).ToList()) Wake(o, true);
		}

		static void Unload()
		{
			foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList()) Destroy(o);
			objects.Clear(); timers.Clear(); routines.Clear();
		}

		// Awake and OnEnable when a scene loads or an object is activated; OnDisable when it is deactivated.
		internal static void Wake(GameObject o, bool on)
		{
			foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList()) Wake(b, on);
			foreach (Transform child in o.transform.children.ToList()) if (child.gameObject.activeSelf) Wake(child.gameObject, on);
		}

		internal static void Wake(MonoBehaviour b, bool on)
		{
			if (on && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
			Call(b, on ? "OnEnable" : "OnDisable");
		}

		public static void Destroy(Object o)
		{
			if (!o) return;
			if (!(o is GameObject g)) { o.destroyed = true; return; }
			if (g.activeInHierarchy) Wake(g, false);
			Transform parent = g.transform.parent;
			DestroyTree(g);
			if (parent != null) parent.children.Remove(g.transform);
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Transform child in g.transform.children.ToList()) DestroyTree(child.gameObject);
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>()) Call(b, "OnDestroy");
			foreach (Component c in g.components) c.destroyed = true;
			g.destroyed = true;
			objects.Remove(g);
		}

		// Keeps o and its children out of the scene, as a prefab.
		public static GameObject Asset(GameObject o)
		{
			o.asset = true;
			objects.Remove(o);
			foreach (Transform child in o.transform.children) Asset(child.gameObject);
			return o;
		}

		internal static Object Instantiate(Object original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = Clone(original is GameObject g ? g : ((Component)original).gameObject, map);
			foreach (Component c in map.Values.OfType<Component>())
			{
				if (c is MonoBehaviour b) b.awoken = b.started = false;
				for (Type type = c.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(c);
						if (value != null && map.TryGetValue(value, out object mine)) f.SetValue(c, mine);
					}
			}
			clone.transform.parentTransform = null;
			foreach (GameObject o in map.Values.OfType<GameObject>()) { o.asset = false; objects.Add(o); }
			if (clone.activeSelf) Wake(clone, true);
			return (Object)map[original];
		}

		static GameObject Clone(GameObject o, Dictionary<object, object> map)
		{
			GameObject c = (GameObject)o.Copy();
			map[o] = c;
			c.components = o.components.Select(k => { Component n = (Component)k.Copy(); map[k] = n; return n; }).ToList();
			c.transform = (Transform)map[o.transform];
			c.transform.children = o.transform.children.Select(t => Clone(t.gameObject, map).transform).ToList();
			return c;
		}

		// Calls a message by name, with as many of args as it takes; an IEnumerator result runs as a coroutine.
		public static bool Call(MonoBehaviour b, string method, params object[] args)
		{
			MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(x => x.Name == method && x.GetParameters().Length <= args.Length)
				.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
			if (m == null) return false;
			Invoke(b, m, args.Take(m.GetParameters().Length).ToArray());
			return true;
		}

		public static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			Guard(() =>
			{
				if (m.Invoke(b, args) is IEnumerator routine) StartCoroutine(b, routine);
			});
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogError(e is TargetInvocationException ? e.InnerException : e); }
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator it)
		{
			Routine r = new Routine { owner = owner, it = it };
			routines.Add(r);
			Step(r);
		}

		internal static void Stop(Predicate<Routine> which)
		{
			foreach (Routine r in routines.Where(r => which(r))) r.stopped = true;
			routines.RemoveAll(which);
		}

		static void Step(Routine r)
		{
			r.frame = frame;
			bool more = false;
			Guard(() => more = r.it.MoveNext());
			if (!more || r.stopped) { routines.Remove(r); return; }
			r.wait = r.it.Current;
			if (r.wait is WaitForSeconds w) r.until = time + w.seconds;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
	}
}

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(string s) { return int.Parse(s); }
	}
}
