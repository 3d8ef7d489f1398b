// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true, hierActive, template, keep, dying;
		readonly RectTransform tf;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) : this(name, false)
		{
			Player.objects.Add(this);
			hierActive = true;
		}

		// A template (prefab or a copy being built) is outside the scene: inactive, not found, its scripts don't run.
		internal GameObject(string name, bool template)
		{
			this.name = name;
			this.template = template;
			// Every object gets a RectTransform here, while a new Unity GameObject gets a plain
			// Transform.
			tf = (RectTransform)Attach(new RectTransform());
		}

		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return hierActive; } }

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			UpdateActive();
		}

		// Runs Awake/OnEnable or OnDisable where the active-in-hierarchy state changed.
		internal void UpdateActive()
		{
			bool now = selfActive && !template && !dying && (tf.parentTf == null || tf.parentTf.go.hierActive);
			if (now == hierActive) return;
			hierActive = now;
			foreach (var c in components.ToArray()) {
				if (hierActive != now) return;
				c.HierarchyChanged(now);
			}
			if (hierActive != now) return;
			foreach (var t in tf.children.ToArray()) t.go.UpdateActive();
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			var c = Attach((Component)Activator.CreateInstance(componentType, true));
			if (hierActive) c.HierarchyChanged(true);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (var c in components) if (c is T t) l.Add(t);
			return l.ToArray();
		}

		// Includes this object; skips inactive objects unless asked.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(l, includeInactive);
			return l.ToArray();
		}

		void Collect<T>(List<T> l, bool includeInactive)
		{
			if (!includeInactive && !hierActive) return;
			foreach (var c in components) if (c is T t) l.Add(t);
			foreach (var child in tf.children) child.go.Collect(l, includeInactive);
		}

		// Calls the named method (any visibility, no arguments) on every component.
		public void SendMessage(string methodName)
		{
			bool found = false;
			foreach (var c in components.ToArray()) {
				var m = MonoBehaviour.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				found = true;
				MonoBehaviour.Invoke(c, m);
			}
			if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
