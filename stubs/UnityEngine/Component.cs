// Stand-in for UnityEngine.Component, Behaviour, Transform and RectTransform (Unity engine).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		internal override string GetName() { return go.name; }
		internal override void SetName(string value) { go.name = value; }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

		internal virtual void HierarchyChanged(bool active) {}
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				EnabledChanged();
			}
		}

		internal virtual void EnabledChanged() {}
	}

	public class Transform : Component
	{
		internal Transform parentTf;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parentTf; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform parent)
		{
			if (ReferenceEquals(parentTf, parent)) return;
			parentTf?.children.Remove(this);
			parentTf = parent;
			parent?.children.Add(this);
			go.UpdateActive();
		}

		public void SetAsFirstSibling()
		{
			if (parentTf == null) return;
			parentTf.children.Remove(this);
			parentTf.children.Insert(0, this);
		}

		public void SetAsLastSibling()
		{
			if (parentTf == null) return;
			parentTf.children.Remove(this);
			parentTf.children.Add(this);
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// These are plain stored values here, while in Unity setting them also moves and resizes
		/// the rect.
		/// </summary>
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; }
	}
}
