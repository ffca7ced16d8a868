// Stand-in for the Unity engine's player loop and scene (not the real engine): the frame loop the host and tests drive, the scene's objects and the reflective message calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class FrameLoop
	{
		// The longest step Run takes.
		public static float FrameSeconds = 0.1f;

		// The scene's root objects in creation order, destroyed ones left out.
		public static IList<GameObject> RootObjects
		{
			get
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject g in Scene.objects)
				{
					if (!g.isDestroyed && (object)g.tf.parentTf == null) roots.Add(g);
				}
				return roots.AsReadOnly();
			}
		}

		// One frame: Start, Update, coroutines, Invokes, LateUpdate, then the end-of-frame destruction.
		public static void Step(float seconds)
		{
			Time.Advance(seconds);
			foreach (MonoBehaviour b in Scene.behaviours.ToArray())
			{
				if (b.started || !b.enabledState || b.isDestroyed) continue;
				b.started = true;
				IEnumerator routine = Messages.Send(b, "Start") as IEnumerator;
				if (routine != null && b.isActiveAndEnabled) b.StartCoroutine(routine);
			}
			Send("Update");
			foreach (Coroutine c in Scene.coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if (c.IsDue()) c.Advance();
			}
			Scene.coroutines.RemoveAll(c => c.done);
			foreach (Invocation i in Scene.invokes.ToArray())
			{
				if (i.cancelled) continue;
				if (i.owner == null || !i.owner.gameObject.activeInHierarchy) i.cancelled = true;
				else i.Run();
			}
			Scene.invokes.RemoveAll(i => i.cancelled);
			Send("LateUpdate");
			Scene.DestroyDoomed();
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour b in Scene.behaviours.ToArray())
			{
				if (b.started && b.enabledState && !b.isDestroyed) Messages.Send(b, message);
			}
		}

		// Steps of at most FrameSeconds until that many seconds have passed.
		public static void Run(float seconds)
		{
			double left = seconds;
			while (left > 1e-6)
			{
				float step = FrameSeconds > 0f ? (float)Math.Min(FrameSeconds, left) : (float)left;
				Step(step);
				left -= step;
			}
		}

		// OnApplicationPause(true), then OnApplicationQuit, to every active and enabled MonoBehaviour;
		// then Application.quitting.
		public static void Quit()
		{
			foreach (MonoBehaviour b in Scene.behaviours.ToArray())
			{
				if (b.isActiveAndEnabled) Messages.Send(b, "OnApplicationPause", true);
			}
			foreach (MonoBehaviour b in Scene.behaviours.ToArray())
			{
				if (b.isActiveAndEnabled) Messages.Send(b, "OnApplicationQuit");
			}
			Application.RaiseQuitting();
		}

		// Destroys every scene object at once (OnDisable, OnDestroy), drops all coroutines and
		// Invokes and sets the clock back to 0.
		public static void Reset()
		{
			for (int pass = 0; pass < 10 && Scene.objects.Count > 0; pass++)
			{
				foreach (GameObject g in Scene.objects.ToArray())
				{
					if (!g.isDestroyed && (object)g.tf.parentTf == null) Scene.DestroyNow(g);
				}
				Scene.objects.RemoveAll(g => g.isDestroyed);
			}
			foreach (GameObject g in Scene.objects) g.isDestroyed = true;
			foreach (MonoBehaviour b in Scene.behaviours) b.isDestroyed = true;
			foreach (Object o in Scene.doomed) o.isDestroyed = true;
			foreach (Coroutine c in Scene.coroutines) c.done = true;
			Scene.objects.Clear();
			Scene.behaviours.Clear();
			Scene.doomed.Clear();
			Scene.coroutines.Clear();
			Scene.invokes.Clear();
			Time.Reset();
		}
	}

	// The one scene: its objects, behaviours, running coroutines and Invokes, and what is to be
	// destroyed at the end of the frame.
	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> doomed = new List<Object>();

		internal static void StopAll(MonoBehaviour b)
		{
			foreach (Coroutine c in coroutines)
			{
				if ((object)c.owner == b) c.done = true;
			}
			foreach (Invocation i in invokes)
			{
				if ((object)i.owner == b) i.cancelled = true;
			}
		}

		internal static void DestroyDoomed()
		{
			for (int pass = 0; pass < 100 && doomed.Count > 0; pass++)
			{
				Object[] batch = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.isDestroyed) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if ((object)g != null) DestroyObject(g);
			else if ((object)c != null) DestroyComponent(c);
			else o.isDestroyed = true;
		}

		// OnDisable on the hierarchy's enabled behaviours, OnDestroy on those that woke, then the
		// objects leave the scene.
		static void DestroyObject(GameObject root)
		{
			if (root.dying) return;
			List<GameObject> tree = root.Subtree();
			foreach (GameObject g in tree) g.dying = true;
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray()) c.RefreshState();
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null && b.awoken && !b.isDestroyed) Messages.Send(b, "OnDestroy");
				}
			}
			Transform parent = root.tf.parentTf;
			if ((object)parent != null) RemoveRef(parent.children, root.tf);
			root.tf.parentTf = null;
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components) Forget(c);
				RemoveRef(objects, g);
				g.isDestroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (c.removing) return;
			c.removing = true;
			if ((object)b != null)
			{
				b.RefreshState();
				if (b.awoken && !b.isDestroyed) Messages.Send(b, "OnDestroy");
			}
			if ((object)c.go != null) RemoveRef(c.go.components, c);
			Forget(c);
		}

		static void Forget(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null)
			{
				RemoveRef(behaviours, b);
				StopAll(b);
			}
			c.isDestroyed = true;
		}

		static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int index = list.FindIndex(x => (object)x == item);
			if (index >= 0) list.RemoveAt(index);
		}

		// The first component of that type on an object active in hierarchy.
		internal static Object FindFirst(Type type)
		{
			foreach (GameObject g in objects)
			{
				if (g.isDestroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
				{
					if (type.IsInstanceOfType(c)) return c;
				}
			}
			return null;
		}
	}

	// Unity's messages: methods found by name on the most derived class declaring them, any
	// visibility, looked up once a type; exceptions are logged and the caller goes on.
	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			(Type, string, int) key = (type, name, parameters);
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length == parameters)
					{
						found = m;
						break;
					}
				}
			}
			cache[key] = found;
			return found;
		}

		internal static object Send(MonoBehaviour target, string name)
		{
			return Call(target, Find(target.GetType(), name, 0), null);
		}

		internal static object Send(MonoBehaviour target, string name, object arg)
		{
			return Call(target, Find(target.GetType(), name, 1), new object[] { arg });
		}

		internal static object Call(object target, MethodInfo method, object[] args)
		{
			if (method == null) return null;
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError((e.InnerException ?? e).ToString());
			}
			catch (ArgumentException e)
			{
				Debug.LogError("Failed to call " + method.DeclaringType.Name + "." + method.Name + ": " + e.Message);
			}
			return null;
		}
	}
}
