// Stand-in for the Unity engine's AndroidJavaObject and AndroidJavaClass (not the real engine): there is no device, so each call is logged as "[Device] class.member(args)" and answers a default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Report(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Report<T>(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Report(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Report<T>(methodName, args);
		}

		public T Get<T>(string fieldName)
		{
			return Report<T>(fieldName, null);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Report<T>(fieldName, null);
		}

		public void Dispose()
		{
		}

		public override string ToString()
		{
			return className;
		}

		string Report(string member, object[] args)
		{
			string qualified = className + "." + member;
			Debug.Log("[Device] " + qualified + (args == null ? "" : "(" + string.Join(", ", Array.ConvertAll(args, a => a ?? "null")) + ")"));
			return qualified;
		}

		// default(T), except a Java object answer is a new stand-in named after the member.
		T Report<T>(string member, object[] args)
		{
			string qualified = Report(member, args);
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(qualified);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
