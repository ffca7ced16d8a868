using System;
using System.Reflection;
using UnityEngine;

namespace Engine
{
	/// <summary>
	/// Marks a field that holds a component of the same object; Resolve fills such fields when an
	/// object is put together.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SelfReference : Attribute
	{
		/// <summary>
		/// Points every empty [SelfReference] field of the object's components at the component of
		/// that type on the same object.
		/// </summary>
		public static void Resolve(GameObject go)
		{
			foreach (Component component in go.GetComponents<Component>())
			{
				for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.IsDefined(typeof(SelfReference), false) && field.GetValue(component) as Component == null)
						{
							field.SetValue(component, go.GetComponent(field.FieldType));
						}
					}
				}
			}
		}
	}
}
