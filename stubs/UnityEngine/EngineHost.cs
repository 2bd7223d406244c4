// Stand-in for the Unity engine (UnityEngine): the player loop, messages, coroutines, Instantiate, Destroy and scene loads, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool allowSceneActivation = true;
		public bool isDone { get; internal set; }
		/// <summary>
		/// Jumps straight to 0.9 until the load ends, unlike Unity, where it climbs from 0 as
		/// loading proceeds.
		/// </summary>
		public float progress => isDone ? 1f : 0.9f;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal double wakeAt;
		internal object waitFor;
		internal long stepped = -1;
		internal bool done, dead;
	}

	public static class Time
	{
		public static float time => (float)EngineHost.now;
		/// <summary>
		/// Always 1/60 here, unlike Unity, where it is the measured length of the last frame.
		/// </summary>
		public static float deltaTime => 1f / 60f;
		public static int frameCount => (int)EngineHost.frame;
	}

	public static class EngineHost
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<(Object obj, double due)> destroys = new List<(Object, double)>();
		internal static List<(Animator anim, int gen, double due, string method)> animEvents = new List<(Animator, int, double, string)>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static Dictionary<string, Object[]> resourceLists = new Dictionary<string, Object[]>();
		static List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static Scene scene = new Scene { buildIndex = -1, name = "" };
		internal static int pendingScene = -1;
		internal static AsyncOperation pendingOp;
		internal static int ids, building, assetMode;
		internal static long frame;
		internal static double now;
		const double Eps = 1e-6;

		public static event Action<string> SceneLoaded;
		public static bool QuitRequested { get; internal set; }

		public static void AddScene(string name, Action build) => scenes.Add((name, build));
		public static void AddResource(string path, Object asset) => resources[path] = asset;
		public static void AddResources(string path, Object[] assets) => resourceLists[path] = assets;
		public static GameObject Asset(Func<GameObject> build)
		{
			assetMode++;
			try { return build(); } finally { assetMode--; }
		}
		public static void Start() => LoadNow(0);
		public static void Quit() => PlayerPrefs.Save();
		public static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.asset && o.tr.par == null).ToList();
		public static void SetMouse(bool held, Vector3 screenPosition) { Input.nextHeld = held; Input.nextPos = screenPosition; }
		public static void SetKey(KeyCode key, bool held) { if (held) Input.keys.Add(key); else Input.keys.Remove(key); }
		public static void Pause(bool paused)
		{
			foreach (var mb in behaviours.Where(b => b.live && !b.go.asset).ToList())
				if (mb.live) Send(mb, "OnApplicationPause", paused);
		}
		public static void Run(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds * 60 - 1e-3); n > 0; n--) Frame();
		}

		public static void Frame()
		{
			frame++;
			now = frame / 60.0;
			Input.NextFrame();
			RunStarts();
			// Only Update is sent each frame here, with no FixedUpdate or LateUpdate as Unity
			// sends.
			foreach (var mb in Ordered(behaviours.Where(b => b.live && b.started && !b.go.asset)))
				if (mb.live && !mb.destroyed) Send(mb, "Update");
			foreach (var co in coroutines.ToList())
			{
				if (co.done || co.stepped == frame) continue;
				bool gone = co.dead || co.owner.destroyed || !co.owner.go.activeInHierarchy;
				if (!gone && (now + Eps < co.wakeAt || co.waitFor is Coroutine w && !w.done || co.waitFor is AsyncOperation op && !op.isDone)) continue;
				Step(co);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var e in animEvents.Where(e => e.due <= now + Eps).ToList())
			{
				animEvents.Remove(e);
				if (e.anim && e.anim.gen == e.gen && e.anim.isActiveAndEnabled)
					foreach (var mb in e.anim.GetComponents<MonoBehaviour>())
						if (mb && Method(mb.GetType(), e.method, 0) != null) Send(mb, e.method);
			}
			foreach (var d in destroys.Where(d => d.due <= now + Eps).ToList())
			{
				destroys.Remove(d);
				DestroyNow(d.obj);
			}
			if (pendingScene >= 0 && (pendingOp == null || pendingOp.allowSceneActivation)) LoadNow(pendingScene);
		}

		static Dictionary<Type, int> orders = new Dictionary<Type, int>();
		static int Order(Type t) => orders.TryGetValue(t, out int o) ? o : orders[t] = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
		internal static IEnumerable<MonoBehaviour> Ordered(IEnumerable<MonoBehaviour> list) => list.OrderBy(b => Order(b.GetType())).ToList();

		static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (var mb in Ordered(behaviours.Where(b => !b.started && b.live && !b.go.asset)))
				{
					if (mb.started || !mb.live || mb.destroyed) continue;
					mb.started = any = true;
					Send(mb, "Start");
				}
			}
		}

		// Scenes
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
		internal static AsyncOperation RequestLoad(int index)
		{
			if (index < 0 || index >= scenes.Count) { Console.Error.WriteLine("Error: scene " + index + " is not in the build"); return new AsyncOperation(); }
			pendingScene = index;
			return pendingOp = new AsyncOperation();
		}
		static void LoadNow(int index)
		{
			var op = pendingOp;
			pendingScene = -1;
			pendingOp = null;
			foreach (var go in objects.Where(o => !o.asset && o.tr.par == null && !o.kept).ToList()) DestroyNow(go);
			destroys.RemoveAll(d => !d.obj);
			scene = new Scene { name = scenes[index].name, buildIndex = index };
			building++;
			try { scenes[index].build(); }
			catch (Exception e) { Report(e); }
			finally { building--; }
			SceneLoaded?.Invoke(scene.name);
			var all = objects.Where(o => !o.asset && o.activeInHierarchy).SelectMany(o => o.comps).ToList();
			foreach (var mb in Ordered(all.OfType<MonoBehaviour>())) Wake(mb);
			foreach (var c in all) if (!(c is MonoBehaviour)) Wake(c);
			if (op != null) op.isDone = true;
		}

		// Messages
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[(type, name, args)] = m;
		}
		internal static void Send(MonoBehaviour mb, string name, params object[] args)
		{
			var m = Method(mb.GetType(), name, args.Length);
			if (m == null) return;
			object r = null;
			try { r = m.Invoke(mb, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			if (r is IEnumerator routine) mb.StartCoroutine(routine);
		}
		internal static void Report(Exception e) => Console.Error.WriteLine("Exception: " + e);

		// Awake on first activation, OnEnable on each; a disabled behaviour still gets its Awake.
		internal static void Wake(Component c)
		{
			if (c.destroyed || c.go.asset || !c.go.activeInHierarchy) return;
			var mb = c as MonoBehaviour;
			if (mb != null && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
			if (c.live || c.destroyed || !c.go.activeInHierarchy || (c is Behaviour b && !b.on)) return;
			c.live = true;
			if (mb != null) Send(mb, "OnEnable");
			else c.Activated();
		}
		static IEnumerable<Component> Tree(GameObject go) => go.comps.ToList().Concat(go.tr.kids.ToList().SelectMany(k => Tree(k.go)));
		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (go.asset || was == go.activeInHierarchy) return;
			if (!was) { if (building == 0) foreach (var c in Tree(go)) Wake(c); return; }
			// No OnDisable is sent here, unlike Unity, which calls it on each enabled behaviour as
			// its object goes inactive.
			foreach (var c in Tree(go))
			{
				c.live = false;
				if (c is Animator a) a.gen++;
			}
			foreach (var co in coroutines) if (!co.owner.go.activeInHierarchy) co.dead = true;
		}

		// Coroutines
		internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null || owner.go.asset || !owner.go.activeInHierarchy) return null;
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			co.stepped = frame;
			co.waitFor = null;
			co.wakeAt = 0;
			while (true)
			{
				if (co.dead || co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; return; }
				var e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Report(ex); co.done = true; return; }
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; return; }
					continue;
				}
				switch (e.Current)
				{
					case WaitForSeconds w: co.wakeAt = now + w.seconds; return;
					case IEnumerator inner: co.stack.Push(inner); continue;
					case Coroutine c: co.waitFor = c; return;
					case AsyncOperation op: co.waitFor = op; return;
					default: return;
				}
			}
		}

		// Destroy
		static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				if (go.asset && assetMode == 0 && building == 0) return;
				foreach (var k in go.tr.kids.ToList()) DestroyNow(k.go);
				go.tr.par?.kids.Remove(go.tr);
				foreach (var c in go.comps) Gone(c);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (o is Component c && !(c is Transform))
			{
				c.go.comps.Remove(c);
				Gone(c);
			}
		}
		/// <summary>
		/// Sends no OnDestroy, unlike Unity, which calls it on each awoken behaviour it destroys.
		/// </summary>
		static void Gone(Component c)
		{
			c.destroyed = true;
			c.live = false;
			if (c is MonoBehaviour mb) behaviours.Remove(mb);
		}

		// Instantiate: the hierarchy, transform values and components, with serialized fields copied
		// and references into the copied hierarchy pointing at the copies.
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) throw new ArgumentException("Instantiate: not a GameObject or Component");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			building++;
			try
			{
				root = CloneTree(src, null, map);
				root.name = src.name + "(Clone)";
				root.tr.localPosition = pos ?? src.tr.position;
				root.tr.localRotation = rot ?? src.tr.rotation;
				foreach (var pair in map.ToList())
					if (pair.Key is Component c) CopyFields(c, pair.Value, map);
			}
			finally { building--; }
			if (building == 0 && root.activeInHierarchy) ActiveChanged(root, false);
			return map[original];
		}
		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
		{
			var d = new GameObject(s.name) { tag = s.tag, active = s.active };
			if (s.tr.GetType() != typeof(Transform)) d.AddComponent(s.tr.GetType());
			map[s] = d;
			map[s.tr] = d.tr;
			d.tr.localPosition = s.tr.localPosition;
			d.tr.localRotation = s.tr.localRotation;
			d.tr.localScale = s.tr.localScale;
			if (parent != null) { d.tr.par = parent; parent.kids.Add(d.tr); }
			foreach (var c in s.comps.Skip(1))
			{
				var n = d.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).on = b.on;
				map[c] = n;
			}
			foreach (var k in s.tr.kids) CloneTree(k.go, d.tr, map);
			return d;
		}
		static readonly object Skip = new object();
		static bool Engine(Type t) => t.Assembly == typeof(Object).Assembly;
		static bool Serialized(FieldInfo f, bool engine) =>
			engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly);
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			bool engine = Engine(src.GetType());
			for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(Transform) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f, engine)) continue;
					var v = CopyValue(f.GetValue(src), map, engine);
					if (v != Skip) f.SetValue(dst, v);
				}
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: case ValueType _: return v;
				case Array a:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) { var x = CopyValue(a.GetValue(i), map, engine); if (x != Skip) na.SetValue(x, i); }
					return na;
			}
			var t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) { var y = CopyValue(x, map, engine); nl.Add(y == Skip ? null : y); }
				return nl;
			}
			if (JsonUtility.Plain(t))
			{
				var n = JsonUtility.Create(t);
				CopyFields(v, n, map);
				return n;
			}
			return engine ? v : Skip;
		}

		// Finding objects: active ones of the loaded scene and the kept ones.
		internal static IEnumerable<T> Live<T>() where T : Object =>
			objects.Where(o => !o.asset && !o.destroyed && o.activeInHierarchy).SelectMany(o => o.comps.OfType<T>()).ToList();
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => EngineHost.scene;
		public static void LoadScene(string sceneName) => EngineHost.RequestLoad(EngineHost.SceneIndex(sceneName));
		public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex);
		public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.RequestLoad(EngineHost.SceneIndex(sceneName));
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex);
	}
}
