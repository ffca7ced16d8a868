// Stand-in for the Unity engine's Object (not the real engine): fake-null once destroyed, Instantiate copying a hierarchy, Destroy at the end of the frame, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal int id;
		string objectName = "";
		internal bool isDestroyed;
		internal bool isDoomed;

		public Object()
		{
			id = ++lastId;
		}

		// A component's name is its GameObject's.
		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null && (object)c.go != null) return c.go.name;
				return objectName;
			}
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.go != null) c.go.name = value;
				else objectName = value ?? "";
			}
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.isDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>
		/// Only a GameObject can be copied here; Unity's Instantiate also takes a component or
		/// other Object and returns the matching part of the copy.
		/// </summary>
		public static GameObject Instantiate(GameObject original)
		{
			return Copier.Copy(original, null);
		}

		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			return Copier.Copy(original, parent);
		}

		// Marks the object to be destroyed at the end of the current frame.
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.isDoomed) return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
				return;
			}
			obj.isDoomed = true;
			Scene.doomed.Add(obj);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)Scene.FindFirst(typeof(T));
		}
	}

	// Instantiate's copy: the hierarchy, then the serialized fields with references into the
	// original hierarchy pointed at the copies, then Awake/OnEnable on the active copies.
	internal static class Copier
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject Copy(GameObject source, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CopyTree(source, null, map, sources);
			foreach (Component c in sources)
			{
				CopyFields(c, map[c], c.GetType(), map, 0);
			}
			if ((object)parent != null) root.tf.SetParentInternal(parent, false);
			if (source.active) root.SetActive(true);
			return root;
		}

		static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject copy = new GameObject((object)parent == null ? source.name + "(Clone)" : source.name);
			copy.active = (object)parent == null ? false : source.active;
			map[source] = copy;
			map[source.tf] = copy.tf;
			copy.tf.localPosition = source.tf.localPosition;
			copy.tf.localScale = source.tf.localScale;
			if ((object)parent != null)
			{
				copy.tf.parentTf = parent.tf;
				parent.tf.children.Add(copy.tf);
			}
			foreach (Component c in source.components.ToArray())
			{
				if (c is Transform || c.isDestroyed) continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = made as Behaviour;
				if (b != null) b.enabledFlag = ((Behaviour)c).enabledFlag;
				copy.Attach(made);
				map[c] = made;
				sources.Add(c);
			}
			foreach (Transform child in source.tf.children.ToArray())
			{
				CopyTree(child.go, copy, map, sources);
			}
			return copy;
		}

		// Unity's serialized fields: public or [SerializeField], not readonly or [NonSerialized]. The
		// engine stand-in's own components keep their state in private fields, so all of those copy.
		static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))) continue;
					object copied;
					if (CopyValue(f.GetValue(source), map, depth, out copied)) f.SetValue(target, copied);
				}
			}
		}

		// False for a value Unity would not serialize (the copy keeps its own initial value).
		static bool CopyValue(object value, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = value;
			if (value == null || value is string || value.GetType().IsValueType) return true;
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			Type type = value.GetType();
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					CopyValue(source.GetValue(i), map, depth, out element);
					copy.SetValue(element, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element;
					CopyValue(item, map, depth, out element);
					copy.Add(element);
				}
				result = copy;
				return true;
			}
			if (depth < 10 && IsSerializableClass(type))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, type, map, depth + 1);
				result = copy;
				return true;
			}
			return false;
		}

		static bool IsSerializableClass(Type type)
		{
			if (!type.IsClass || type.IsAbstract || !type.IsDefined(typeof(SerializableAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(type) || type.Assembly == typeof(object).Assembly) return false;
			if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}
	}
}
