// Fills each serialized reference the scene left empty with a blank placeholder named after its field, as the game's scene would hold real art and objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Placeholders
{
	/// <summary>
	/// Any GameObject placeholder whose field name contains one of these words, in any case, is
	/// made inactive in Make.
	/// </summary>
	static readonly string[] hidden = { "dialog", "popup", "wait", "loading" };

	/// <summary>
	/// A field counts as serialized when it is an instance field, not marked NonSerialized, and
	/// either public or marked SerializeField.
	/// </summary>
	static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

	public static void Fill()
	{
		var done = new HashSet<Component>();
		// Passes repeat because filling a field can add new children and components, which need
		// filling too; the loop stops after a pass that meets no unseen game component.
		bool more = true;
		while (more)
		{
			more = false;
			foreach (GameObject g in Runtime.AllObjects())
				foreach (Component c in g.GetComponents<Component>())
				{
					// Only components whose type comes from the Scene.Game assembly are filled;
					// done.Add returns false for one already seen, so each is filled once.
					if (c.GetType().Assembly != Scene.Game || !done.Add(c)) continue;
					more = true;
					// DeclaredOnly returns one level's fields, so the walk climbs base types while
					// they stay in the game assembly.
					for (Type t = c.GetType(); t != null && t.Assembly == Scene.Game; t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (Serialized(f)) FillField(c, f);
				}
		}
	}

	static void FillField(Component owner, FieldInfo f)
	{
		Type type = f.FieldType;
		object value = f.GetValue(owner);
		if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
		{
			// A null array becomes an empty one, so the field is set but gets no placeholders.
			Array a = (Array)value ?? Array.CreateInstance(type.GetElementType(), 0);
			for (int i = 0; i < a.Length; i++)
				if ((a.GetValue(i) as Object) == null) a.SetValue(Make(owner, type.GetElementType(), f.Name + i), i);
			f.SetValue(owner, a);
		}
		else if (typeof(Object).IsAssignableFrom(type) && (value as Object) == null)
			f.SetValue(owner, Make(owner, type, f.Name));
		else if (type == typeof(GUIStyle) && value == null)
			f.SetValue(owner, new GUIStyle());
	}

	/// <summary>A blank stand-in for a reference of that type: an object, a component on a new child, or an empty asset.</summary>
	public static Object Make(Component owner, Type type, string name)
	{
		if (type == typeof(GameObject))
		{
			GameObject g = Scene.Child(owner.gameObject, name);
			if (hidden.Any(h => name.ToLowerInvariant().Contains(h))) g.SetActive(false);
			return g;
		}
		if (typeof(Component).IsAssignableFrom(type))
		{
			if (type.Assembly == Scene.Game && !type.IsAbstract)
			{
				// A concrete game component already present in the scene is reused rather than
				// created again.
				Object existing = Object.FindObjectOfType(type);
				if (existing != null) return existing;
			}
			if (type == typeof(Transform) || type == typeof(RectTransform)) return Scene.Child(owner.gameObject, name).transform;
			if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return Scene.Child(owner.gameObject, name).transform;
			return Scene.Child(owner.gameObject, name, type).GetComponent(type);
		}
		if (type == typeof(Object)) return Scene.Prefab(name);
		if (type == typeof(Texture2D) || type == typeof(Texture)) return Blank.Texture(name);
		if (type == typeof(Sprite)) return Blank.Sprite(name);
		try
		{
			// Passing true allows a non-public parameterless constructor; a type without one
			// throws MissingMethodException and yields null.
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
		catch (MissingMethodException) { return null; }
	}
}

public static class Blank
{
	public static Texture2D Texture(string name)
	{
		// A 4x4 white texture: 16 pixels set, then Apply uploads them.
		Texture2D t = new Texture2D(4, 4);
		Color[] px = new Color[16];
		for (int i = 0; i < px.Length; i++) px[i] = Color.white;
		t.SetPixels(px);
		t.Apply();
		t.name = name;
		return t;
	}
	public static Sprite Sprite(string name)
	{
		Sprite s = UnityEngine.Sprite.Create(Texture(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}
}
