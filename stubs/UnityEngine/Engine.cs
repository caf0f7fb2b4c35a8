// Stand-in for the Unity engine (UnityEngine): the player loop of a plain headless engine. The host
// steps frames by calling Engine.Step; game time advances by a fixed step a frame, scaled by
// Time.timeScale, and nothing waits for the wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object routine = Engine.Call(this, methodName, value is null ? new object[0] : new[] { value }, false);
			return Engine.StartRoutine(this, (IEnumerator)routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopRoutines(c => c.owner == this && c.name == methodName); }

		public void StopCoroutine(IEnumerator routine) { Engine.StopRoutines(c => c.owner == this && c.routine == routine); }

		public void StopCoroutine(Coroutine routine) { Engine.StopRoutines(c => c == routine); }

		public void StopAllCoroutines() { Engine.StopRoutines(c => c.owner == this); }

		internal override Component CloneFor(GameObject owner)
		{
			MonoBehaviour copy = (MonoBehaviour)base.CloneFor(owner);
			copy.awoken = copy.started = false;
			return copy;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal object waitFor;
		internal double resumeAt;
		internal int yieldedAtFrame;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; protected set; }
	}

	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool playing;
		static int frame;
		static double fixedTimeOwed;

		/// <summary>The object the pointer is over; OnMouseOver reaches it each frame while it is set.</summary>
		public static GameObject pointerOver;

		/// <summary>Empties the world, time and the social platform, as a new start does; PlayerPrefs stay.</summary>
		public static void Reset()
		{
			objects = new List<GameObject>();
			destroyQueue = new List<Object>();
			coroutines = new List<Coroutine>();
			contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			playing = false;
			frame = 0;
			fixedTimeOwed = 0;
			pointerOver = null;
			Time.Reset();
			Social.Active = new SocialPlatforms.Local();
		}

		/// <summary>Runs the given seconds of unscaled time, a frame at a time.</summary>
		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / Time.frameStep); i > 0; i--)
				Step();
		}

		public static void Step()
		{
			if (!playing)
			{
				playing = true;
				foreach (GameObject o in objects.ToList())
					if (o.transform.parent is null)
						Activated(o);
			}
			frame++;
			Time.Advance();
			RunStarts();
			fixedTimeOwed += Time.deltaTime;
			while (fixedTimeOwed >= Time.fixedDeltaTime - 1e-6)
			{
				fixedTimeOwed -= Time.fixedDeltaTime;
				float frameDelta = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour behaviour in Running())
					Call(behaviour, "FixedUpdate", new object[0], false);
				Physics.Step(Time.fixedDeltaTime, contacts);
				Time.deltaTime = frameDelta;
			}
			RunStarts();
			// Unity sends OnMouseOver only to a collider under the mouse. Here whichever object
			// pointerOver names gets it each frame, whether or not it has a collider.
			if (pointerOver && pointerOver.activeInHierarchy)
				pointerOver.SendMessage("OnMouseOver");
			foreach (MonoBehaviour behaviour in Running())
				if (behaviour.started)
					Call(behaviour, "Update", new object[0], false);
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && Ready(c))
					Advance(c);
			coroutines.RemoveAll(c => c.done);
			DestroyQueued();
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour behaviour in Running())
				if (!behaviour.started && !behaviour.destroyed)
				{
					behaviour.started = true;
					Call(behaviour, "Start", new object[0], false);
				}
		}

		/// <summary>Awake once and OnEnable each time, for the active part of the object's tree.</summary>
		internal static void Activated(GameObject root)
		{
			if (!playing || !root.activeInHierarchy)
				return;
			foreach (MonoBehaviour behaviour in root.components.OfType<MonoBehaviour>().ToList())
				Awaken(behaviour);
			foreach (Transform child in root.transform.children.ToList())
				Activated(child.gameObject);
		}

		internal static void Awaken(MonoBehaviour behaviour)
		{
			if (!playing)
				return;
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				Call(behaviour, "Awake", new object[0], false);
			}
			Call(behaviour, "OnEnable", new object[0], false);
		}

		/// <summary>Deactivating an object ends the coroutines of its tree.</summary>
		internal static void Deactivated(GameObject root)
		{
			// Unlike Unity, no OnDisable is called; deactivating only stops the coroutines of the
			// object and its children.
			StopRoutines(c => c.owner.gameObject == root);
			foreach (Transform child in root.transform.children)
				Deactivated(child.gameObject);
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				List<Object> queued = destroyQueue;
				destroyQueue = new List<Object>();
				foreach (Object obj in queued)
				{
					if (obj is GameObject gameObject)
						DestroyTree(gameObject);
					else if (obj is Component component && !component.destroyed)
					{
						component.destroyed = true;
						component.gameObject.components.Remove(component);
						StopRoutines(c => c.owner == component);
					}
				}
			}
		}

		/// <summary>
		/// Unlike Unity, destroying calls no OnDisable or OnDestroy here. The tree is unparented
		/// and marked destroyed, and its coroutines are stopped.
		/// </summary>
		static void DestroyTree(GameObject gameObject)
		{
			if (gameObject.destroyed)
				return;
			foreach (Transform child in gameObject.transform.children.ToList())
				DestroyTree(child.gameObject);
			gameObject.transform.parent = null;
			gameObject.destroyed = true;
			foreach (Component component in gameObject.components)
				component.destroyed = true;
			objects.Remove(gameObject);
			StopRoutines(c => c.owner.gameObject == gameObject);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopRoutines(Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines)
				if (which(c))
					c.done = true;
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext())
				{
					c.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Exception: " + e);
				c.done = true;
				return;
			}
			c.waitFor = c.routine.Current;
			c.yieldedAtFrame = frame;
			if (c.waitFor is WaitForSeconds wait)
				c.resumeAt = Time.time + wait.seconds;
		}

		static bool Ready(Coroutine c)
		{
			if (c.waitFor is Coroutine inner)
				return inner.done;
			if (c.waitFor is WWW www)
				return www.isDone;
			if (c.waitFor is AsyncOperation operation)
				return operation.isDone;
			if (frame <= c.yieldedAtFrame)
				return false;
			return !(c.waitFor is WaitForSeconds) || Time.time >= c.resumeAt - 1e-4;
		}

		/// <summary>
		/// Calls a method by name, private ones included; one that returns IEnumerator is started as
		/// a coroutine when asked. An exception is logged, as Unity logs it, and the frame goes on.
		/// </summary>
		internal static object Call(MonoBehaviour behaviour, string methodName, object[] args, bool startRoutine = true)
		{
			MethodInfo method = Find(behaviour.GetType(), methodName, args.Length);
			if (method is null)
				return null;
			object[] passed = method.GetParameters().Length == 0 ? null : args.Length == 0 ? new object[] { null } : args;
			object result;
			try
			{
				result = method.Invoke(behaviour, passed);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError("Exception: " + e.InnerException);
				return null;
			}
			if (startRoutine && result is IEnumerator routine)
				return StartRoutine(behaviour, routine, methodName);
			return result;
		}

		static MethodInfo Find(Type type, string methodName, int argCount)
		{
			if (methods.TryGetValue((type, methodName, argCount), out MethodInfo found))
				return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; found is null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(flags).Where(m => m.Name == methodName && m.GetParameters().Length <= 1)
					.OrderBy(m => m.GetParameters().Length == argCount ? 0 : 1).FirstOrDefault();
			methods[(type, methodName, argCount)] = found;
			return found;
		}
	}

	public static class Time
	{
		internal const float frameStep = 1f / 60f;
		static double scaledTime;

		public static float time { get { return (float)scaledTime; } }
		public static float deltaTime;
		public static float unscaledDeltaTime;
		/// <summary>
		/// Unity's default fixed step is 0.02 seconds. Here it equals the frame step, so at a time
		/// scale of 1 each frame runs FixedUpdate exactly once.
		/// </summary>
		public static float fixedDeltaTime = frameStep;
		public static float timeScale = 1;

		internal static void Advance()
		{
			unscaledDeltaTime = frameStep;
			deltaTime = frameStep * timeScale;
			scaledTime += deltaTime;
		}

		internal static void Reset()
		{
			scaledTime = 0;
			deltaTime = unscaledDeltaTime = 0;
			timeScale = 1;
		}
	}
}
