using UnityEngine;

namespace IXBERO.Core
{
	/// <summary>
	/// The one live T of the scene. Instance finds it when not cached and, when none exists,
	/// creates a GameObject holding a new T; InstanceIfAvailable never creates.
	/// </summary>
	public abstract class SingletonMonobehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				T instance = InstanceIfAvailable;
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
					_instance = instance;
				}
				return instance;
			}
		}

		public static T InstanceIfAvailable
		{
			get
			{
				if (_instance == null)
				{
					_instance = Object.FindObjectOfType<T>();
				}
				return _instance;
			}
		}

		public static U InstanceAs<U>() where U : class
		{
			return Instance as U;
		}

		protected virtual void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
			}
		}

		protected virtual void OnDestroy()
		{
			if ((object)_instance == this)
			{
				_instance = null;
			}
		}
	}
}
