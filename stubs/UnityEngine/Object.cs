// Stand-in for UnityEngine.Object (Unity engine): names, Unity's null, Destroy, Instantiate, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName;
		internal bool destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value; }

		// A destroyed object compares equal to null, as in Unity.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			// A Transform passed here is silently skipped at frame end, where Unity logs an error
			// and refuses to destroy it.
			if (obj) Player.pendingDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			var t = go.transform;
			while (t.parent != null) t = t.parent;
			t.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var o in Find(typeof(T))) return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return new List<Object>(Find(typeof(T))).ConvertAll(o => (T)o).ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(Find(type)).ToArray();
		}

		// Live objects of active scene GameObjects only.
		static IEnumerable<Object> Find(Type type)
		{
			foreach (var g in Player.objects) {
				if (g.destroyed || !g.hierActive) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (var c in g.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		// Copies the object with its children and its components' field values; references inside the copied hierarchy are remapped.
		public static Object Instantiate(Object original, Transform parent)
		{
			// Anything other than a GameObject or a Component fails this cast, while Unity also
			// clones other objects such as ScriptableObjects.
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var made = new List<GameObject>();
			var copy = CopyTree(src, map, made);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			copy.name = src.name + "(Clone)";
			foreach (var g in made) {
				g.template = false;
				Player.objects.Add(g);
			}
			if (parent != null) copy.transform.SetParent(parent);
			else copy.UpdateActive();
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
		{
			var g = new GameObject(src.name, true);
			g.selfActive = src.selfActive;
			made.Add(g);
			map[src] = g;
			foreach (var c in src.components) {
				if (c is Transform t) {
					var nt = (RectTransform)g.transform;
					nt.localScale = t.localScale;
					if (t is RectTransform rt) {
						nt.anchoredPosition = rt.anchoredPosition;
						nt.sizeDelta = rt.sizeDelta;
					}
					map[c] = nt;
					continue;
				}
				var nc = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
				if (c is Behaviour b) ((Behaviour)nc).isEnabled = b.isEnabled;
				map[c] = nc;
			}
			foreach (var child in src.transform.children) {
				var cg = CopyTree(child.gameObject, map, made);
				cg.transform.parentTf = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			var type = src.GetType();
			if (!fieldCache.TryGetValue(type, out var fields)) {
				fields = new List<FieldInfo>();
				for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType)) fields.Add(f);
				fieldCache[type] = fields;
			}
			foreach (var f in fields) f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		// As in Unity, only what the serializer keeps is copied: the other fields keep their initial values.
		static bool Serialized(Type t)
		{
			// Nested arrays and lists of lists pass this check, while Unity's serializer skips
			// them.
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)) || t.Namespace == "UnityEngine";
		}

		// Objects inside the copied hierarchy become their copies; arrays and lists are copied with their elements remapped.
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var c) ? c : v;
			if (v is Array a && a.Rank == 1) {
				var n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) n.Add(Remap(x, map));
				return n;
			}
			// Other values, instances of [Serializable] classes included, are shared with the
			// original here, while Unity's serializer gives the copy its own instance.
			return v;
		}
	}
}
