// Stand-in for Unity's Object.Instantiate: copies a hierarchy with its components and remaps references inside it. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original is GameObject || original is Component)
			{
				GameObject src = original is GameObject g ? g : ((Component)original).gameObject;
				var map = new Dictionary<Object, Object>();
				GameObject copy = CopyObjects(src, map);
				foreach (var kv in map)
					if (kv.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)kv.Value, map);
				Transform t = copy.transform;
				if (parent != null) { t._parent = parent; parent.children.Add(t); }
				if (placed) { t.position = position; t.rotation = rotation; }
				foreach (var kv in map) if (kv.Value is ICloneFixup f) f.AfterClone();
				if (Runtime.SceneLoaded && copy.activeInHierarchy) Runtime.ActivationChanged(copy, true);
				return original is GameObject ? copy : map[original];
			}
			Object o = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, o, new Dictionary<Object, Object>());
			o.name = original.name + "(Clone)";
			return o;
		}

		static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, src.transform is RectTransform);
			// Here the top copy of an object that sits under a parent in a scene keeps its plain
			// name. Unity's Instantiate adds (Clone) to the top copy's name in every case, and
			// children keep their names in both.
			g.name = src.isAsset || src.transform.parent == null ? src.name + "(Clone)" : src.name;
			g.tag = src.tag; g.layer = src.layer;
			if (!src.activeSelf) g.SetActive(false);
			map[src] = g;
			src.transform.CopyLocal(g.transform);
			map[src.transform] = g.transform;
			foreach (Component c in src.Components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				g.AddClonedComponent(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cg = CopyObjects(child.gameObject, map);
				cg.transform._parent = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		// Unity copies serialized fields (public or [SerializeField], not [NonSerialized]); the engine's own stand-in components keep all their data.
		static List<FieldInfo> Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool engine = t.Assembly == typeof(Object).Assembly;
					if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)) list.Add(f);
				}
			fieldCache[type] = list;
			return list;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<Object, Object> map, int depth = 0)
		{
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			// plain [Serializable] objects are stored by value, as the engine serializes them
			Type vt = v?.GetType();
			if (vt != null && vt.IsClass && vt.IsSerializable && !(v is string) && !(v is Array) && !vt.IsGenericType && vt.Assembly != typeof(object).Assembly && depth < 10)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, f.IsNotSerialized ? f.GetValue(v) : Remap(f.GetValue(v), map, depth + 1));
				return copy;
			}
			// An array whose element type is primitive is returned as the same array, so the
			// original and the clone share it; Unity gives the clone its own copy of a serialized
			// array.
			if (v is Array a && !a.GetType().GetElementType().IsPrimitive)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) copy.Add(Remap(x, map, depth + 1));
				return copy;
			}
			return v;
		}
	}
}
