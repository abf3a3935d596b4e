// Stands in for the Unity editor's scene authoring: creating objects, setting serialized fields and
// giving unset references a placeholder object, as a saved scene would hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class SceneTools
{
	private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	private static Sprite blankSprite;

	public static Sprite BlankSprite => blankSprite ??= Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

	public static AudioClip BlankClip(string name) => AudioClip.Create(name, 1, 1, 44100, false);

	/// <summary>Every scene object, active or not, in hierarchy order.</summary>
	public static IEnumerable<GameObject> SceneObjects() => UnityHost.SceneRoots.SelectMany(root => Hierarchy(root.transform));

	/// <summary>The object and all its descendants, active or not, in hierarchy order.</summary>
	public static IEnumerable<GameObject> Hierarchy(Transform root) =>
		new[] { root.gameObject }.Concat(root.Cast<Transform>().SelectMany(Hierarchy));

	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Child(name, parent, active).AddComponent<T>();
	}

	public static GameObject Child(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.SetActive(active);
		return go;
	}

	public static void Set(object target, string field, object value) => FindField(target.GetType(), field).SetValue(target, value);

	public static object Get(object target, string field) => FindField(target.GetType(), field).GetValue(target);

	public static bool Has(object target, string field) => Field(target.GetType(), field) != null;

	private static FieldInfo FindField(Type type, string field) => Field(type, field) ?? throw new MissingFieldException(type.Name, field);

	private static FieldInfo Field(Type type, string field)
	{
		for (var t = type; t != null; t = t.BaseType)
		{
			var info = t.GetField(field, Members);
			if (info != null)
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>Serialized fields (public or [SerializeField], not [NonSerialized]) of the project's scripts.</summary>
	public static IEnumerable<FieldInfo> SerializedFields(Type type)
	{
		for (; type != null && !(type.Namespace ?? "").StartsWith("UnityEngine"); type = type.BaseType)
		{
			foreach (var f in type.GetFields(Members))
			{
				if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
				{
					yield return f;
				}
			}
		}
	}

	public static void Fill(GameObject root)
	{
		foreach (var component in root.GetComponents<Component>())
		{
			foreach (var f in SerializedFields(component.GetType()))
			{
				if (f.GetValue(component) is UnityEngine.Object current && current != null)
				{
					continue;
				}
				if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
				{
					f.SetValue(component, f.GetValue(component) ?? Activator.CreateInstance(f.FieldType));
				}
				else if (f.FieldType == typeof(Sprite))
				{
					f.SetValue(component, BlankSprite);
				}
				else if (f.FieldType == typeof(AudioClip))
				{
					f.SetValue(component, BlankClip(f.Name));
				}
				else if (!Skipped(f))
				{
					Fill(Slot(component, f.Name));
				}
			}
		}
	}

	/// <summary>The object a reference field points at; when unset, a new child named after the field (under
	/// parent, else under the owner) holding what the field's type needs.</summary>
	public static GameObject Slot(Component owner, string field, Transform parent = null)
	{
		switch (Get(owner, field))
		{
			case GameObject go when go != null:
				return go;
			case Component c when c != null:
				return c.gameObject;
		}
		var type = FindField(owner.GetType(), field).FieldType;
		var child = Child(field, parent ?? owner.transform);
		if (field == "Background")
		{
			child.AddComponent<Image>();
			child.AddComponent<Button>();
		}
		Set(owner, field, type == typeof(GameObject) ? child
			: typeof(Transform).IsAssignableFrom(type) ? child.transform
			: child.GetComponent(type) ?? child.AddComponent(type));
		return child;
	}

	private static bool Skipped(FieldInfo f)
	{
		var type = f.FieldType;
		return !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) || type.IsAbstract
			|| type == typeof(LevelSettings) || type == typeof(GameTheme) || typeof(AbstractPlayer).IsAssignableFrom(type)
			|| f.Name.EndsWith("Prefab") || f.Name.EndsWith("Template");
	}
}
