using System;
using System.Collections.Generic;

/// <summary>
/// Services registered by type; a later registration of the same type replaces the earlier one.
/// </summary>
public static class ServiceLocator
{
	private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

	public static void RegistorServiceObject<T>(T service)
	{
		services[typeof(T)] = service;
	}

	/// <summary>
	/// The service registered as T, or null when there is none.
	/// </summary>
	public static T Find<T>() where T : class
	{
		object service;
		return services.TryGetValue(typeof(T), out service) ? (T)service : null;
	}
}
