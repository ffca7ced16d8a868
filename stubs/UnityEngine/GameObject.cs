// Stand-in for the Unity engine's GameObject (not the real engine): components, [RequireComponent], SetActive, Find("/path") and SendMessage/BroadcastMessage by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform tf;
		internal bool active = true;
		internal bool dying;
		static readonly HashSet<Type> adding = new HashSet<Type>();

		public GameObject(string name)
		{
			this.name = name;
			tf = new Transform();
			Attach(tf);
			Scene.objects.Add(this);
		}

		public Transform transform { get { return tf; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (GameObject g = this; (object)g != null; g = (object)g.tf.parentTf == null ? null : g.tf.parentTf.go)
				{
					if (!g.active || g.dying || g.isDestroyed) return false;
				}
				return true;
			}
		}

		// Awake the first time an object becomes active in hierarchy, OnEnable/OnDisable on its
		// enabled behaviours and those of its children; coroutines stop on deactivation.
		public void SetActive(bool value)
		{
			if (active == value || isDestroyed) return;
			active = value;
			RefreshSubtree();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (!adding.Add(componentType)) return null;
			try
			{
				foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				{
					foreach (Type needed in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					{
						if (needed != null && (object)GetComponent(needed) == null && !needed.IsAbstract) AddComponent(needed);
					}
				}
			}
			finally
			{
				adding.Remove(componentType);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			c.RefreshState();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T) found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		// Depth first, this object included; only objects active in hierarchy.
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			foreach (GameObject g in Subtree())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components)
				{
					if (c is T) found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = tf; (object)t != null; t = t.parentTf)
			{
				if (!t.go.activeInHierarchy) continue;
				T found = t.go.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// The active object at the path "/a/b" from a root object.
		public static GameObject Find(string name)
		{
			// The first character is dropped as if it were a leading slash, and only root objects
			// are tried as the path's start. Unity's Find also takes a plain name without a slash
			// and matches an active object of that name at any depth, but such a name loses its
			// first letter here.
			string path = name.Substring(1);
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? "" : path.Substring(slash + 1);
			foreach (GameObject g in Scene.objects)
			{
				if (g.isDestroyed || g.name != first || (object)g.tf.parentTf != null) continue;
				Transform found = g.tf.Find(rest);
				if ((object)found != null && found.go.activeInHierarchy) return found.go;
			}
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Calls the method of that name (0 or 1 parameter, any visibility) on every MonoBehaviour of
		// this object, if it is active.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// SendMessage to this object and all its active children.
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in Subtree())
			{
				if (g.activeInHierarchy && g.Deliver(methodName, parameter)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Deliver(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null || b.isDestroyed) continue;
				MethodInfo one = Messages.Find(b.GetType(), methodName, 1);
				MethodInfo none = Messages.Find(b.GetType(), methodName, 0);
				if (one != null && value != null)
				{
					received = true;
					Messages.Call(b, one, new object[] { value });
				}
				else if (none != null)
				{
					received = true;
					Messages.Call(b, none, null);
				}
			}
			return received;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null) Scene.behaviours.Add(b);
		}

		// This object and all below it, depth first.
		internal List<GameObject> Subtree()
		{
			List<GameObject> list = new List<GameObject>();
			Collect(tf, list);
			return list;
		}

		static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.go);
			foreach (Transform child in t.children) Collect(child, list);
		}

		internal void RefreshSubtree()
		{
			foreach (GameObject g in Subtree())
			{
				foreach (Component c in g.components.ToArray()) c.RefreshState();
			}
		}
	}
}
