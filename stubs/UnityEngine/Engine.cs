// Stand-in for the Unity engine's player loop, object lifetime, Instantiate and message dispatch (the host-facing Engine class is the stand-in's own): only what the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameStep = 1f / 30f;
		public static readonly List<string> Log = new List<string>();
		public static bool QuitRequested;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> all = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static int frame;
		internal static bool inFrame, inEndOfFrame;
		internal static double timeD;
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal class Invocation { public MonoBehaviour owner; public string method; public double due; public float rate; public bool done; }

		// Start, Update (and the agents' and audio's ticks), coroutines and Invoke, LateUpdate, triggers, end of frame, Destroy, scene load.
		public static void Frame()
		{
			++frame;
			inFrame = true;
			timeD += FrameStep * Time.timeScale;
			Input.NextFrame();
			Component[] snap = all.ToArray();
			foreach (Component c in snap)
				if (c is MonoBehaviour && !c.started && Runs(c))
				{
					c.started = true;
					MethodInfo m = FindMethod(c.GetType(), "Start", 0);
					IEnumerator r = m == null ? null : Call(m, c, null) as IEnumerator;
					if (r != null) ((MonoBehaviour)c).StartCoroutine(r);
				}
			foreach (Component c in snap)
				if (Runs(c)) { if (!(c is MonoBehaviour)) c.Tick(); else if (c.started) Send(c, "Update"); }
			foreach (Coroutine co in coroutines.ToArray()) if (Alive(co) && co.Ready) co.Step();
			foreach (Invocation i in invokes.ToArray()) RunInvoke(i);
			foreach (Component c in snap) if (c.started && Runs(c)) Send(c, "LateUpdate");
			// Trigger messages come after LateUpdate here, and no FixedUpdate is ever sent, while
			// Unity sends both from its physics step, which runs ahead of Update.
			Physics.UpdateTriggers();
			inEndOfFrame = true;
			foreach (Coroutine co in coroutines.ToArray()) if (Alive(co) && co.eofFrame >= 0 && co.eofFrame <= frame) co.Step();
			foreach (Object d in doomed.ToArray()) DestroyNow(d);
			doomed.Clear();
			foreach (AsyncOperation op in loads.ToArray()) if (op.allowSceneActivation) { loads.Remove(op); ApplyLoad(op); }
			coroutines.RemoveAll(co => co.done);
			invokes.RemoveAll(i => i.done);
			objects.RemoveAll(g => g.destroyed);
			all.RemoveAll(c => c.destroyed);
			inEndOfFrame = inFrame = false;
		}

		public static void Run(float seconds)
		{
			double t = 0;
			do { Frame(); t += FrameStep; } while (t < seconds - 1e-6);
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) if (g.tr.parent == null) Kill(g);
			objects.Clear(); all.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); loads.Clear();
			scenes.Clear(); resources.Clear(); Log.Clear(); AndroidJavaObject.Calls.Clear();
			Input.Clear(); PlayerPrefs.Clear(); Physics.Clear(); Event.current = null;
			Time.timeScale = 1; frame = 0; timeD = 0;
			QuitRequested = false;
			Random.InitState(12345);
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
		internal static Object LoadResource(string path) { Object o; return resources.TryGetValue(path, out o) && o ? o : null; }

		public static GameObject MakePrefab(GameObject go)
		{
			go.transform.SetParent(null, true);
			go.SetActive(false);
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.go.template = true;
			return go;
		}

		public static void SetField(object target, string name, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new ArgumentException("No field '" + name + "' in " + target.GetType().Name);
		}

		// ---- lifetime ----
		static bool Alive(Coroutine co) { return !(co.done = co.done || co.owner.destroyed || !co.owner.go.activeInHierarchy); }
		static bool Runs(Component c) { return c is Behaviour && !c.destroyed && c.awoken && ((Behaviour)c).enabled && c.go.activeInHierarchy; }
		static void RunInvoke(Invocation i)
		{
			if (!i.done && i.owner.destroyed) i.done = true;
			if (i.done || i.owner.go == null) return;
			if (!i.owner.go.activeInHierarchy) { i.due += Time.deltaTime; return; }
			for (int n = 0; !i.done && i.due <= timeD + 1e-6 && n < 100; n++)
			{
				if (i.rate < 0) i.done = true;
				else i.due += i.rate > 0 ? i.rate : FrameStep;
				Send(i.owner, i.method);
				if (i.rate <= 0) break;
			}
		}

		internal static void Attach(GameObject g, Component c) { c.go = g; g.components.Add(c); all.Add(c); }

		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Send(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !c.destroyed && c.go.activeInHierarchy) EnableChanged(b, true);
		}

		internal static void EnableChanged(Behaviour b, bool on) { b.EngineEnable(on); }

		// Awake depth-first in creation order; stops where a script deactivates its object.
		internal static void Activate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (!g.activeInHierarchy) return;
				if (!c.awoken) Wake(c);
				else if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed) EnableChanged((Behaviour)c, true);
			}
			foreach (Transform t in g.tr.children.ToArray())
				if (t.go.self && g.activeInHierarchy && !t.go.destroyed) Activate(t.go);
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) Disable(c);
			foreach (Transform t in g.tr.children.ToArray()) if (t.go.self) Deactivate(t.go);
		}
		static void Disable(Component c)
		{
			if (c.destroyed || !c.awoken) return;
			if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
			if (c is Behaviour && ((Behaviour)c).enabled) EnableChanged((Behaviour)c, false);
		}

		internal static void QueueDestroy(Object o) { doomed.Add(o); }

		/// <summary>
		/// A Transform passed here is silently ignored, whereas Unity logs an error when asked to
		/// destroy one.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if (g != null)
			{
				if (g.activeInHierarchy) Deactivate(g);
				Kill(g);
			}
			else if (c is Transform) return;
			else if (c != null)
			{
				if (c.go.activeInHierarchy) Disable(c);
				c.go.components.Remove(c);
			}
			o.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			g.tr.Attach(null);
			foreach (Transform t in g.GetComponentsInChildren<Transform>(true))
			{
				t.go.destroyed = true;
				foreach (Component x in t.go.components) { x.destroyed = true; if (x is MonoBehaviour) ((MonoBehaviour)x).StopAllCoroutines(); }
			}
		}

		// ---- scenes ----
		internal static AsyncOperation Load(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
				return null;
			}
			AsyncOperation op = new AsyncOperation { scene = name };
			loads.Add(op);
			return op;
		}
		static void ApplyLoad(AsyncOperation op)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.tr.parent == null && !g.template && Array.TrueForAll(g.GetComponentsInChildren<Transform>(true), t => !t.go.keep)) DestroyNow(g);
			op.isDone = true;
			op.progress = 1f;
			scenes[op.scene]();
		}

		// ---- finding ----
		internal static List<Component> FindComponents(Type type)
		{
			return all.FindAll(c => !c.destroyed && type.IsInstanceOfType(c) && c.go != null && !c.go.template && c.go.activeInHierarchy);
		}

		// By name, or by path "a/b" (from a root when it starts with '/'); active objects only.
		internal static GameObject FindObject(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject g in objects)
			{
				if (g.destroyed || g.template || g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.tr;
				int i = parts.Length - 2;
				for (; i >= 0; i--) { t = t.parent; if (t == null || t.go.name != parts[i]) break; }
				if (i < 0 && (!path.StartsWith("/") || t.parent == null)) return g;
			}
			return null;
		}

		// ---- messages: by name on the component's type, private ones and base classes included ----
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] m;
			if (!byName.TryGetValue(name, out m))
			{
				byName[name] = m = new MethodInfo[2];
				for (Type t = type; t != null; t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(Members))
					{
						int n = mi.GetParameters().Length;
						if (mi.Name == name && n < 2 && m[n] == null && !mi.IsGenericMethodDefinition) m[n] = mi;
					}
			}
			return m[args];
		}

		internal static bool Send(Component c, string name) { MethodInfo m = FindMethod(c.GetType(), name, 0); if (m != null) Call(m, c, null); return m != null; }
		// With one argument when the method takes one, else with none.
		internal static bool Send(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 1);
			if (m != null) Call(m, c, new[] { value });
			return m != null || Send(c, name);
		}

		static object Call(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { LogException(e); }
			return null;
		}

		internal static void LogException(Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + " (" + (e.StackTrace ?? "").Split('\n')[0].Trim() + ")"); }

		// ---- Instantiate: copies the hierarchy, its components and their fields; references inside it go to the copies ----
		internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			// Unity also instantiates other Objects, such as ScriptableObjects and assets, but
			// here anything that is neither a GameObject nor a component throws.
			if (src == null) throw new ArgumentException("The stand-in instantiates GameObjects and components only.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> comps = new List<Component>();
			GameObject copy = CopyTree(src, map, comps);
			foreach (Component s in comps) CopyFields(s, map[s], map, 0);
			Transform t = copy.tr;
			if (pos.HasValue) { t.localPosition = pos.Value; t.localRotation = rot.Value; }
			else if (parent == null) { t.localPosition = src.tr.position; t.localRotation = src.tr.rotation; }
			if (parent != null) { if (pos.HasValue) t.SetParent(parent, true); else t.Attach(parent); }
			if (src.self || (src.template && src.tr.parent == null)) copy.SetActive(true);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> comps)
		{
			GameObject g = new GameObject(src.name) { self = false, tag = src.tag, layer = src.layer };
			map[src] = g; map[src.tr] = g.tr;
			g.tr.localPosition = src.tr.localPosition; g.tr.localRotation = src.tr.localRotation; g.tr.localScale = src.tr.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(g, d);
				map[c] = d; comps.Add(c);
			}
			foreach (Transform ch in src.tr.children)
			{
				GameObject cg = CopyTree(ch.go, map, comps);
				cg.tr.Attach(g.tr);
				cg.self = ch.go.self;
			}
			return g;
		}

		/// <summary>
		/// Unity copies only serialized fields, meaning public ones or those marked SerializeField.
		/// This copies every field that is not readonly, NonSerialized or a delegate, private ones
		/// included. Dictionaries and other System or generic reference types end up shared between
		/// original and copy instead of starting fresh.
		/// </summary>
		static void CopyFields(object s, object d, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = s.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Members))
					if (!f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(d, CopyValue(f.GetValue(s), map, depth));
		}

		// Arrays and lists get new ones, serializable plain objects are copied, other values are shared.
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			Object o = v as Object, m;
			if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out m) ? m : o;
			Type t = v == null ? null : v.GetType();
			if (t == null || t.IsValueType || v is string) return v;
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) l.Add(CopyValue(x, map, depth));
				return l;
			}
			if (!t.IsSerializable || t.IsGenericType || depth >= 7 || (t.Namespace ?? "").StartsWith("System")) return v;
			object n = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
			CopyFields(v, n, map, depth + 1);
			return n;
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		/// <summary>
		/// Every frame lasts exactly FrameStep here, so deltaTime is a fixed value, while Unity
		/// measures the real time each frame took.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameStep * timeScale; } }
		public static float unscaledDeltaTime { get { return Engine.FrameStep; } }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			string s = message == null ? "Null" : message.ToString();
			Engine.Log.Add(s);
			Console.Out.WriteLine("[log] " + s);
		}
		public static void LogWarning(object message) { Log(message); }
		/// <summary>
		/// Warnings and errors go into the same log as plain messages with no log type kept,
		/// whereas Unity records each entry with its own type.
		/// </summary>
		public static void LogError(object message) { Log(message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool allowSceneActivation = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		internal AsyncOperation() { progress = 0.9f; }
	}

	public static class Resources
	{
		/// <summary>
		/// Only assets registered through Engine.RegisterResource are found, whereas Unity loads
		/// from the project's Resources folders.
		/// </summary>
		public static Object Load(string path) { return Engine.LoadResource(path); }
		public static Object Load(string path, Type systemTypeInstance) { Object o = Engine.LoadResource(path); return systemTypeInstance.IsInstanceOfType(o) ? o : null; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.Load(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.Load(sceneName); }
	}
}
