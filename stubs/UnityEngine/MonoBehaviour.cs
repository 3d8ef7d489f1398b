// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the script life cycle, called by name, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal sealed class Hooks
		{
			/// <summary>
			/// Only these six messages are ever looked up, so FixedUpdate, LateUpdate and the other
			/// messages Unity calls never run here.
			/// </summary>
			public MethodInfo Awake, OnEnable, Start, Update, OnDisable, OnDestroy;
		}

		static readonly Dictionary<Type, Hooks> hookCache = new Dictionary<Type, Hooks>();

		internal Hooks hooks;
		internal bool awoken, running, started;
		internal int runGen;

		public MonoBehaviour()
		{
			var t = GetType();
			if (!hookCache.TryGetValue(t, out hooks))
				hookCache[t] = hooks = new Hooks {
					Awake = FindMethod(t, "Awake"), OnEnable = FindMethod(t, "OnEnable"), Start = FindMethod(t, "Start"),
					Update = FindMethod(t, "Update"), OnDisable = FindMethod(t, "OnDisable"), OnDestroy = FindMethod(t, "OnDestroy")
				};
		}

		static readonly Dictionary<(Type, string, Type), MethodInfo> methodCache = new Dictionary<(Type, string, Type), MethodInfo>();

		// An instance method of any visibility, parameterless or taking one argument of the given type,
		// looked up the class chain (below MonoBehaviour) once per class.
		internal static MethodInfo FindMethod(Type type, string name, Type argType = null)
		{
			var key = (type, name, argType);
			if (methodCache.TryGetValue(key, out var found)) return found;
			var args = argType == null ? Type.EmptyTypes : new[] { argType };
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
				if (found != null) break;
			}
			return methodCache[key] = found;
		}

		// Calls a script method as Unity does: an exception is logged, an IEnumerator result runs as a coroutine.
		internal static void Invoke(Component target, MethodInfo m)
		{
			if (m == null) return;
			object r;
			try {
				r = m.Invoke(target, null);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return;
			}
			if (r is IEnumerator e2 && target is MonoBehaviour mb) mb.StartCoroutine(e2);
		}

		internal override void HierarchyChanged(bool active)
		{
			if (active) Activate();
			else Deactivate(true);
		}

		internal override void EnabledChanged()
		{
			if (!go.hierActive) return;
			if (isEnabled) Activate();
			else Deactivate(false);
		}

		internal void Activate()
		{
			if (!awoken) {
				awoken = true;
				Player.live.Add(this);
				Invoke(this, hooks.Awake);
			}
			if (isEnabled && go.hierActive && !running && !destroyed) {
				running = true;
				Invoke(this, hooks.OnEnable);
			}
		}

		// Deactivating the object (not disabling the script) stops its coroutines.
		internal void Deactivate(bool stopCoroutines)
		{
			if (stopCoroutines) runGen++;
			if (!running) return;
			running = false;
			Invoke(this, hooks.OnDisable);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.hierActive) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			Player.coroutines.Add(c);
			c.Step();
			return c;
		}
	}

	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly int gen;
		readonly IEnumerator routine;
		readonly List<Coroutine> waiters = new List<Coroutine>();
		internal bool done;
		object wait;
		int frame;
		double until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			gen = owner.runGen;
		}

		internal bool Alive { get { return !done && !owner.destroyed && owner.runGen == gen; } }

		// Whether what it waits for is over: a frame, virtual seconds, an async operation, another coroutine.
		internal bool Ready()
		{
			if (Player.frameCount <= frame) return false;
			// Seconds count on the virtual clock, which gains Player.FrameTime each frame, not on
			// Unity's scaled game time.
			if (wait is WaitForSeconds) return Player.time + 1e-5 >= until;
			if (wait is AsyncOperation op) return op.isDone;
			if (wait is WWW w) return w.isDone;
			if (wait is Coroutine c) return c.done;
			// Any other yielded value, null included, resumes on the next frame, while Unity
			// resumes WaitForEndOfFrame and WaitForFixedUpdate at their own points in the frame.
			return true;
		}

		// Runs to the next yield.
		internal void Step()
		{
			while (true) {
				bool more;
				try {
					more = routine.MoveNext();
				}
				catch (Exception e) {
					Debug.LogException(e);
					more = false;
				}
				if (!more) {
					done = true;
					foreach (var w in waiters.ToArray())
						if (w.Alive && w.wait == this) w.Step();
					return;
				}
				wait = routine.Current;
				frame = Player.frameCount;
				if (wait is WaitForSeconds s) until = Player.time + s.seconds;
				if (wait is IEnumerator e2) {
					var nested = new Coroutine(owner, e2);
					Player.coroutines.Add(nested);
					nested.Step();
					wait = nested;
				}
				if (wait is Coroutine c) {
					if (c.done) continue;
					c.waiters.Add(this);
				}
				return;
			}
		}
	}
}
