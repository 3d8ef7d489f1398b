// Stand-in for the Unity player loop (host-facing, not Unity API): runs frames of virtual time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Player
	{
		public static float FrameTime = 0.1f;
		public static Action<string, bool> SceneLoader;
		public static bool QuitRequested;
		public static int TouchCount;
		public static HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();

		internal static int frameCount;
		internal static double time;
		internal static readonly HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<(string name, bool additive, AsyncOperation op)> loads = new List<(string, bool, AsyncOperation)>();

		// Live scene roots.
		public static IEnumerable<GameObject> Roots {
			get { return objects.FindAll(g => !g.destroyed && g.transform.parent == null); }
		}

		// One frame: scene loads, Start, Update, coroutines, end-of-frame destroys, then time advances.
		public static void Frame()
		{
			frameCount++;
			if (loads.Count > 0) {
				var l = loads.ToArray();
				loads.Clear();
				foreach (var load in l) {
					if (!load.additive) {
						foreach (var r in Roots) if (!r.keep) DestroyNow(r);
						Compact();
					}
					SceneLoader?.Invoke(load.name, load.additive);
					load.op.isDone = true;
				}
			}
			var snap = live.ToArray();
			foreach (var b in snap)
				if (b.running && !b.started && !b.destroyed) {
					b.started = true;
					MonoBehaviour.Invoke(b, b.hooks.Start);
				}
			foreach (var b in snap)
				if (b.running && b.started && !b.destroyed) MonoBehaviour.Invoke(b, b.hooks.Update);
			foreach (var c in coroutines.ToArray())
				if (c.Alive && c.Ready()) c.Step();
			coroutines.RemoveAll(c => !c.Alive);
			while (pendingDestroy.Count > 0) {
				var d = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in d) DestroyNow(o);
			}
			Compact();
			lastKeys.Clear();
			lastKeys.UnionWith(HeldKeys);
			// Time moves by the fixed FrameTime step whatever the real time, where Unity's frame
			// length varies.
			time += FrameTime;
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static void RunFor(float seconds)
		{
			double end = time + seconds - 1e-5;
			while (time < end) Frame();
		}

		// Destroys every live object at once (no callbacks) and starts the clock again.
		public static void Reset()
		{
			foreach (var g in objects) {
				g.destroyed = true;
				foreach (var c in g.components) c.destroyed = true;
			}
			objects.Clear();
			live.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			loads.Clear();
			Resources.cache.Clear();
			HeldKeys.Clear();
			lastKeys.Clear();
			TouchCount = 0;
			frameCount = 0;
			time = 0;
			QuitRequested = false;
		}

		static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			live.RemoveAll(b => b.destroyed);
		}

		// OnDisable, then OnDestroy, on the object and its children; then they are gone.
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g) {
				if (g.dying) return;
				g.dying = true;
				g.UpdateActive();
				var all = g.GetComponentsInChildren<Component>(true);
				foreach (var c in all)
					if (c is MonoBehaviour mb && mb.awoken) MonoBehaviour.Invoke(mb, mb.hooks.OnDestroy);
				foreach (var c in all) {
					c.destroyed = true;
					c.go.destroyed = true;
				}
				g.transform.parentTf?.children.Remove(g.transform);
			}
			else if (o is Component c && !(c is Transform)) {
				if (c is MonoBehaviour mb) {
					mb.Deactivate(true);
					if (mb.awoken) MonoBehaviour.Invoke(mb, mb.hooks.OnDestroy);
				}
				c.go.components.Remove(c);
				c.destroyed = true;
			}
			else if (!(o is Component)) o.destroyed = true;
		}
	}
}
