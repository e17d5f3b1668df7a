// Stand-in for the Unity engine (UnityEngine): Object.Instantiate, cloning a hierarchy and pointing references inside it at the clone, written for this project's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation) where T : Object
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return (T)original.CloneObject();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = null;
			Host.Build(() =>
			{
				clone = CloneTree(src, map);
				foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, c.GetType(), map);
				clone.name = src.name + "(Clone)";
				Transform t = clone.transform, st = src.transform;
				if (position != null) { t.SetParent(parent, false); t.position = position.Value; t.rotation = rotation.Value; }
				else if (parent != null && !worldPositionStays) t.SetParent(parent, false);
				else { t.position = st.position; t.rotation = st.rotation; t.SetParent(parent, true); }
			});
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name);
			g.CopyStateFrom(src);
			map[src] = g;
			foreach (var c in src.components) map[c] = g.AddComponent(c.GetType());
			foreach (Transform ch in src.transform) CloneTree(ch.gameObject, map).transform.SetParent(g.transform, false);
			return g;
		}

		// Unity copies the serialized fields of scripts (public or [SerializeField], of serializable types); the stand-in's own components copy all their fields.
		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth = 0)
		{
			bool engine = type.Assembly == typeof(Object).Assembly;
			for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, Copy(f.GetValue(src), map, depth));
				}
		}
		static bool Serializable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}
		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a:
					var arr = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth), i);
					return arr;
			}
			var type = v.GetType();
			if (type.IsValueType) return v;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var x in (IList)v) list.Add(Copy(x, map, depth));
				return list;
			}
			if (depth < 10 && Serializable(type))
			{
				var c = memberwiseClone.Invoke(v, null);
				CopyFields(v, c, type, map, depth + 1);
				return c;
			}
			return v;
		}
	}
}
