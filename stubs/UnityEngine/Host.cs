// Stand-in for the Unity engine (UnityEngine): the player loop (Awake, Start, Update, coroutines, Invoke, LateUpdate, Destroy), Time, scenes; plus the Host API that the player and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		static readonly List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int building;
		class Invocation { public MonoBehaviour owner; public string method; public float time; }

		public static event Action OnFrame, OnReset;
		public static Action<string> Log = Console.WriteLine;
		public static IEnumerable<GameObject> AllObjects => objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isPrefab).ToArray();

		public static void Reset()
		{
			foreach (var g in objects.ToArray()) if (g.transform.parent is null) DestroyNow(g, false);
			objects.Clear(); behaviours.Clear(); pendingAwake.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear(); sceneLoads.Clear();
			building = 0;
			Time.Reset(); Input.Reset(); Debug.Reset(); PlayerPrefs.Reset(); Random.InitState(0);
			OnReset?.Invoke();
		}
		public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;
		internal static bool HasScene(int buildIndex) => scenes.ContainsKey(buildIndex);
		public static void LoadScene(int buildIndex)
		{
			if (!scenes.TryGetValue(buildIndex, out var build)) throw new ArgumentException("No scene registered for build index " + buildIndex);
			foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parent is null && !g.keepOnLoad) DestroyNow(g, true);
			Build(build);
		}
		// Marks a root object as a prefab asset: never awoken, updated or found, kept only to be instantiated.
		public static GameObject Prefab(GameObject go) { go.isPrefab = true; return go; }
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building > 0) return;
			var list = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (var b in list) if (!b.destroyed && !b.awoken && b.gameObject.activeInHierarchy) Awake(b);
		}
		public static void Step(float dt = 1f / 30f)
		{
			Time.Advance(dt);
			Time.frameCount++;
			Debug.Lines.RemoveAll(l => l.until < Time.time);
			foreach (var op in sceneLoads.ToArray())
			{
				// Every load ends after the same three Steps (progress 0.3 a step, held at 0.9
				// while allowSceneActivation is false), while Unity's progress follows the real
				// load.
				op.progress = Math.Min(0.9f, op.progress + 0.3f);
				if (op.progress >= 0.9f && op.allowSceneActivation) { sceneLoads.Remove(op); LoadScene(op.sceneIndex); op.Complete(); }
			}
			var list = behaviours.ToArray();
			foreach (var b in list) if (Live(b) && !b.started) { b.started = true; if (Message(b, "Start") is IEnumerator e) StartCoroutine(b, e); }
			foreach (var b in list) if (Live(b) && b.started) Message(b, "Update");
			RunCoroutines();
			RunInvokes();
			try { OnFrame?.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
			foreach (var b in list) if (Live(b) && b.started) Message(b, "LateUpdate");
			foreach (var d in destroys.ToArray()) if (d.time <= Time.time) { destroys.Remove(d); DestroyNow(d.obj, true); }
			Input.EndFrame();
		}
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			float end = Time.unscaledTime + seconds - dt * 0.001f;
			while (Time.unscaledTime < end) Step(dt);
		}
		static bool Live(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

		internal static void Register(GameObject g) => objects.Add(g);
		internal static void Added(MonoBehaviour b)
		{
			behaviours.Add(b);
			if (building > 0) pendingAwake.Add(b);
			else if (b.gameObject.activeInHierarchy) Awake(b);
		}
		static void Awake(MonoBehaviour b)
		{
			b.awoken = true;
			Message(b, "Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Message(b, "OnEnable");
		}
		internal static void ActivationChanged(GameObject g, bool active)
		{
			foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
			{
				if (b.destroyed) continue;
				if (!b.awoken) { if (active && building == 0) Awake(b); }
				else
				{
					if (b.enabled) Message(b, active ? "OnEnable" : "OnDisable");
					if (!active) StopCoroutines(b);
				}
			}
			foreach (var c in g.transform.children.ToArray()) if (c.gameObject.activeSelf) ActivationChanged(c.gameObject, active);
		}

		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
			return methods[(type, name)] = m;
		}
		// Calls a message on a behaviour if it has it; an exception is logged and the frame goes on, as in Unity.
		internal static object Message(MonoBehaviour b, string name)
		{
			var m = Method(b.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(b, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!"); return null; }
			var c = new Coroutine(owner, routine);
			routines.Add(c);
			Advance(c);
			return c;
		}
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				if (c.stack.Count == 0) { c.done = true; return; }
				var top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (!moved) { c.stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator e2) { c.stack.Push(e2); continue; }
				c.wait = y; c.waitFrame = Time.frameCount;
				c.until = y is WaitForSeconds w ? Time.time + w.seconds : 0;
				return;
			}
		}
		static bool Ready(Coroutine c) => Time.frameCount > c.waitFrame && c.wait switch
		{
			Coroutine x => x.done,
			AsyncOperation op => op.isDone,
			WaitForSeconds _ => Time.time >= c.until,
			_ => true
		};
		static void RunCoroutines()
		{
			foreach (var c in routines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if (Ready(c)) Advance(c);
			}
			routines.RemoveAll(c => c.done);
		}
		static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var c in routines) if (c.owner == owner) c.done = true;
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			if (Method(owner.GetType(), method) == null) { Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{method} couldn't be called."); return; }
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time });
		}
		static void RunInvokes()
		{
			foreach (var i in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToArray())
			{
				if (invokes.Remove(i) && !i.owner.destroyed) Message(i.owner, i.method);
			}
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == owner && (method == null || i.method == method));

		internal static void ScheduleDestroy(Object obj, float t) { if (!(obj is null)) destroys.Add((obj, Time.time + t)); }
		internal static void DestroyNow(Object obj, bool messages)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject g)
			{
				var all = g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
				if (messages)
					foreach (var go in all)
						foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray())
						{
							if (b.enabled && go.activeInHierarchy) Message(b, "OnDisable");
							Message(b, "OnDestroy");
						}
				g.transform.parent?.children.Remove(g.transform);
				foreach (var go in all) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
				objects.RemoveAll(x => x.destroyed);
				behaviours.RemoveAll(x => x.destroyed);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (messages && c is MonoBehaviour b && b.awoken)
				{
					if (b.isActiveAndEnabled) Message(b, "OnDisable");
					Message(b, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				if (c is MonoBehaviour mb) behaviours.Remove(mb);
			}
			else obj.destroyed = true;
		}
		internal static AsyncOperation LoadSceneAsync(int index)
		{
			var op = new AsyncOperation { sceneIndex = index };
			sceneLoads.Add(op);
			return op;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Time moves only when Host.Step runs, by exactly dt times timeScale, while Unity's
		/// deltaTime follows real frame time and is capped by Time.maximumDeltaTime, which this
		/// stub lacks.
		/// </summary>
		internal static void Advance(float dt) { unscaledDeltaTime = dt; deltaTime = dt * timeScale; unscaledTime += dt; time += deltaTime; }
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int waitFrame;
		internal float until;
		internal bool done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal int sceneIndex;
		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		internal void Complete() { progress = 1; isDone = true; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			if (Host.HasScene(sceneBuildIndex)) return Host.LoadSceneAsync(sceneBuildIndex);
			Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
			return null;
		}
		public static void LoadScene(int sceneBuildIndex) { var op = LoadSceneAsync(sceneBuildIndex); if (op != null) op.progress = 0.9f; }
	}
}
