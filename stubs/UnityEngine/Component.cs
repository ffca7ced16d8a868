// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (not the real engine): the lifecycle messages, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool removing;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return (object)go == null ? null : go.tf; } }
		public T GetComponent<T>() { return (object)go == null ? default(T) : go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return (object)go == null ? new T[0] : go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return (object)go == null ? new T[0] : go.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return (object)go == null ? default(T) : go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

		// Brings the lifecycle in line with the object's state (Awake, OnEnable, OnDisable).
		internal virtual void RefreshState()
		{
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				RefreshState();
			}
		}

		public bool isActiveAndEnabled { get { return enabledFlag && (object)go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool enabledState;

		internal override void RefreshState()
		{
			if (isDestroyed || (object)go == null) return;
			bool live = !removing && go.activeInHierarchy;
			if (live && !awoken)
			{
				awoken = true;
				Messages.Send(this, "Awake");
				if (isDestroyed) return;
				live = !removing && go.activeInHierarchy;
			}
			bool on = live && enabledFlag;
			if (on && !enabledState)
			{
				enabledState = true;
				Messages.Send(this, "OnEnable");
			}
			else if (!on && enabledState)
			{
				enabledState = false;
				Messages.Send(this, "OnDisable");
			}
			if (!live) Scene.StopAll(this);
		}

		// Runs the routine's first step at once; the frame loop runs the rest.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = Messages.Send(this, methodName) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Begin(routine, methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (isDestroyed || (object)go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			Scene.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if ((object)routine != null && (object)routine.owner == this) routine.done = true;
		}

		// Stops the coroutines this behaviour started by that method name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Scene.coroutines)
			{
				if ((object)c.owner == this && c.methodName == methodName) c.done = true;
			}
		}

		public void Invoke(string methodName, float time)
		{
			Scene.invokes.Add(new Invocation(this, methodName, Time.now + time));
		}

		public void CancelInvoke()
		{
			foreach (Invocation i in Scene.invokes)
			{
				if ((object)i.owner == this) i.cancelled = true;
			}
		}
	}
}
