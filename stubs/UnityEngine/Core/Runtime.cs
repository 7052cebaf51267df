// Stand-in for Unity's player loop: scene registry, lifecycle messages, coroutines and frames, driven by the host. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;
		public WaitForSecondsRealtime(float s) { until = Time.realtimeSinceStartup + s; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction { Func<bool> p; public WaitUntil(Func<bool> p) { this.p = p; } public override bool keepWaiting => !p(); }
	public sealed class WaitWhile : CustomYieldInstruction { Func<bool> p; public WaitWhile(Func<bool> p) { this.p = p; } public override bool keepWaiting => p(); }
	public class AsyncOperation : YieldInstruction
	{
		public virtual bool isDone { get; protected set; }
		/// <summary>
		/// Unless a subclass overrides it, progress is only 0 or 1 here, while Unity's operations
		/// report fractional progress as they load.
		/// </summary>
		public virtual float progress => isDone ? 1f : 0f;
		/// <summary>
		/// This stub never calls handlers added after completion, whereas Unity calls such a
		/// handler at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		protected void Complete() { isDone = true; completed?.Invoke(this); }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator root;
		internal object waitFor;
		internal float resumeAt;
		internal bool done;
		internal string invokeName;
	}

	public static class Runtime
	{
		public static int PendingRequests;
		public static string DataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static string StreamingAssetsPath = "StreamingAssets";
		public static string ResourcesPath = "Resources";
		public static TextWriter Log = Console.Out;
		public static bool SceneLoaded;
		public static bool QuitRequested;
		public const float FixedStep = 0.02f;
		internal static float time, deltaTime = 1f / 30f, fixedAccumulator;
		internal static int frameCount;
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static HashSet<Component> awoken = new HashSet<Component>();
		static HashSet<Component> started = new HashSet<Component>();
		static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static void Print(string line) { lock (Log) { Log.WriteLine(line); Log.Flush(); } }

		/// <summary>Forgets everything (a new scene in a new process-like state; used between tests).</summary>
		public static void Reset()
		{
			objects.Clear(); coroutines.Clear(); awoken.Clear(); started.Clear(); toDestroy.Clear();
			SceneLoaded = false; QuitRequested = false; time = 0; frameCount = 0; fixedAccumulator = 0; PendingRequests = 0;
			Input.Reset();
			World2D.Reset();
		}

		internal static void Register(GameObject g) => objects.Add(g);
		/// <summary>Every live object, prefabs included (the host fills their blank references).</summary>
		public static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToList();
		internal static IEnumerable<Component> AllComponents(GameObject g) => g.Components;
		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !IsAsset(g)).ToList();
		internal static IEnumerable<Component> SceneComponents() => SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).Where(c => !c.destroyed).ToList();
		static bool IsAsset(GameObject g) { for (Transform t = g.transform; t != null; t = t.parent) if (t.gameObject.isAsset) return true; return false; }

		/// <summary>Marks a hierarchy as an asset (a prefab): not in the scene, gets no calls, found by no search.</summary>
		public static void MakeAsset(GameObject g) => g.isAsset = true;

		/// <summary>Loads the built scene: every Awake, then OnEnable; Start comes with the first frame.</summary>
		public static void LoadScene()
		{
			SceneLoaded = true;
			List<Component> live = SceneComponents().ToList();
			foreach (Component c in live) if (!c.destroyed && c.gameObject.activeInHierarchy) Awake(c);
			foreach (Component c in live) if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Call(c, "OnEnable");
		}

		internal static MethodInfo FindMethod(Type t, string name, int args)
		{
			var key = (t, name, args);
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type x = t; x != null && m == null; x = x.BaseType)
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition);
			methods[key] = m;
			return m;
		}

		internal static void Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 0);
			if (m == null) return;
			object r = Invoke(m, c, null);
			if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException ex)
			{
				Exception inner = ex.InnerException ?? ex;
				Debug.LogError(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
				return null;
			}
		}

		internal static bool Send(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 1);
			if (m != null) { Invoke(m, c, new[] { value }); return true; }
			m = FindMethod(c.GetType(), name, 0);
			if (m == null) return false;
			object r = Invoke(m, c, null);
			if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
			return true;
		}

		internal static void Awake(Component c)
		{
			if (!awoken.Add(c)) return;
			Call(c, "Awake");
		}

		internal static void ComponentAdded(Component c)
		{
			if (!SceneLoaded || !c.gameObject.activeInHierarchy || IsAsset(c.gameObject)) return;
			Awake(c);
			if (!(c is Behaviour b) || b.enabled) Call(c, "OnEnable");
		}

		internal static void ActivationChanged(GameObject g, bool active)
		{
			if (!SceneLoaded || IsAsset(g)) return;
			List<Component> list = new List<Component>();
			Gather(g, list);
			if (active)
			{
				foreach (Component c in list) if (!c.destroyed && c.gameObject.activeInHierarchy) Awake(c);
				foreach (Component c in list) if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Call(c, "OnEnable");
			}
			else
			{
				foreach (Component c in list)
				{
					if (!awoken.Contains(c)) continue;
					if (!(c is Behaviour b) || b.enabled) Call(c, "OnDisable");
					if (c is MonoBehaviour mb) StopCoroutines(mb);
				}
			}
		}
		static void Gather(GameObject g, List<Component> list)
		{
			list.AddRange(g.Components);
			foreach (Transform t in g.transform.children.ToArray()) Gather(t.gameObject, list);
		}

		internal static void ScheduleDestroy(Object o, float at) => toDestroy.Add(new KeyValuePair<Object, float>(o, at));

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
				bool active = g.activeInHierarchy && SceneLoaded && !IsAsset(g);
				foreach (Component c in g.Components.ToArray())
				{
					if (active && awoken.Contains(c) && (!(c is Behaviour b) || b.enabled)) Call(c, "OnDisable");
					if (awoken.Contains(c)) Call(c, "OnDestroy");
					if (c is MonoBehaviour mb) StopCoroutines(mb);
					c.destroyed = true;
					awoken.Remove(c); started.Remove(c);
				}
				g.transform._parent?.children.Remove(g.transform);
				g.destroyed = true;
				objects.Remove(g);
			}
			else if (o is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (awoken.Contains(c) && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Call(c, "OnDisable");
				if (awoken.Contains(c)) Call(c, "OnDestroy");
				if (c is MonoBehaviour mb) StopCoroutines(mb);
				c.destroyed = true;
				c.gameObject.RemoveComponent(c);
				awoken.Remove(c); started.Remove(c);
			}
			else o.destroyed = true;
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string invokeName = null)
		{
			Coroutine co = new Coroutine { owner = owner, root = routine, invokeName = invokeName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e) { foreach (Coroutine c in coroutines) if (c.owner == (object)owner && c.root == e) c.done = true; }
		internal static void StopCoroutines(MonoBehaviour owner) { foreach (Coroutine c in coroutines) if (c.owner == (object)owner && c.invokeName == null) c.done = true; }
		internal static void StopInvokes(MonoBehaviour owner, string name) { foreach (Coroutine c in coroutines) if (c.owner == (object)owner && c.invokeName != null && (name == null || c.invokeName == name)) c.done = true; }
		internal static bool IsInvoking(MonoBehaviour owner, string name) => coroutines.Any(c => !c.done && c.owner == (object)owner && c.invokeName != null && (name == null || c.invokeName == name));

		internal static IEnumerator InvokeLater(MonoBehaviour owner, string name, float delay, float repeat)
		{
			yield return new WaitForSeconds(delay);
			while (true)
			{
				MethodInfo m = FindMethod(owner.GetType(), name, 0);
				if (m != null) Invoke(m, owner, null);
				if (repeat < 0) yield break;
				yield return new WaitForSeconds(repeat);
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame, bool fixedStep)
		{
			object w = co.waitFor;
			switch (w)
			{
				// A coroutine that starts during Update and yields null resumes in that same
				// frame's coroutine pass after Update, unlike Unity, which waits for the next
				// frame.
				case null: return !endOfFrame && !fixedStep;
				case WaitForSeconds _: return !endOfFrame && !fixedStep && time >= co.resumeAt;
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForFixedUpdate _: return fixedStep;
				case Coroutine c: return !endOfFrame && !fixedStep && c.done;
				case CustomYieldInstruction cy: return !endOfFrame && !fixedStep && !cy.keepWaiting;
				case AsyncOperation op: return !endOfFrame && !fixedStep && op.isDone;
				case System.Threading.Tasks.Task t: return !endOfFrame && !fixedStep && t.IsCompleted;
				default: return !endOfFrame && !fixedStep;
			}
		}

		static void Step(Coroutine co)
		{
			co.waitFor = null;
			while (co.stack.Count > 0)
			{
				IEnumerator e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex)
				{
					Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
					more = false; co.stack.Clear(); break;
				}
				if (!more) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
				co.waitFor = y;
				if (y is WaitForSeconds ws) co.resumeAt = time + ws.seconds;
				return;
			}
			co.done = true;
		}

		static void RunCoroutines(bool endOfFrame, bool fixedStep)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner == null || (!co.owner.gameObject.activeInHierarchy && co.invokeName == null)) { co.done = true; continue; }
				if (Ready(co, endOfFrame, fixedStep)) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---------------------------------------------------------------- frame

		static void ForEach(string message)
		{
			foreach (Component c in SceneComponents())
			{
				if (c.destroyed || !c.gameObject.activeInHierarchy || (c is Behaviour b && !b.enabled)) continue;
				if (message != "Start" && !started.Contains(c)) continue;
				Call(c, message);
			}
		}

		// a component gets its Start before its first FixedUpdate or Update
		static void RunStarts()
		{
			foreach (Component c in SceneComponents())
				if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled) && awoken.Contains(c) && started.Add(c))
					Call(c, "Start");
		}

		/// <summary>Runs one frame of dt seconds of game time.</summary>
		public static void Frame(float dt)
		{
			DestroyDue();
			deltaTime = dt;
			time += dt;
			frameCount++;
			Input.BeginFrame();
			fixedAccumulator += dt;
			// This stub runs as many fixed steps as the accumulated time allows, with no cap like
			// Unity's maximumDeltaTime; for example, dt 0.05 gives two steps and leaves about 0.01
			// for the next frame.
			while (fixedAccumulator >= FixedStep)
			{
				fixedAccumulator -= FixedStep;
				RunStarts();
				float saved = deltaTime;
				deltaTime = FixedStep;
				ForEach("FixedUpdate");
				World2D.Step(FixedStep);
				RunCoroutines(false, true);
				deltaTime = saved;
			}
			RunStarts();
			ForEach("Update");
			RunCoroutines(false, false);
			ForEach("LateUpdate");
			Type rec = Type.GetType("UnityEngine.GUIRecorder");
			rec?.GetMethod("BeginFrame")?.Invoke(null, null);
			// This stub calls OnGUI once per frame, while Unity calls it for each GUI event, at
			// least once for layout and once for repaint.
			ForEach("OnGUI");
			RunCoroutines(true, false);
			DestroyDue();
		}

		// objects destroyed during a frame (or between two, by the host) are gone before the next one starts
		static void DestroyDue()
		{
			foreach (var kv in toDestroy.ToArray())
				if (kv.Value <= time) { toDestroy.Remove(kv); DestroyNow(kv.Key); }
		}

		public static bool HasPendingWork => PendingRequests > 0 || coroutines.Any(c => !c.done && (c.waitFor is CustomYieldInstruction || c.waitFor is AsyncOperation || c.waitFor is System.Threading.Tasks.Task));
	}
}
