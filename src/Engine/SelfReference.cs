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
		/// True when the reference may stay empty (the object need not have that component).
		/// </summary>
		public readonly bool optional;

		public SelfReference(bool optional = false)
		{
			this.optional = optional;
		}

		/// <summary>
		/// Points every empty [SelfReference] field of the object's components at the component of
		/// that type on the same object; a required one that finds none is an error.
		/// </summary>
		public static void Resolve(GameObject go)
		{
			foreach (Component component in go.GetComponents<Component>())
			{
				for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						SelfReference reference = (SelfReference)field.GetCustomAttribute(typeof(SelfReference), false);
						if (reference != null && field.GetValue(component) as Component == null)
						{
							field.SetValue(component, go.GetComponent(field.FieldType));
							if (!reference.optional && field.GetValue(component) as Component == null)
							{
								Debug.LogError(string.Format("{0}: no {1} for {2}.{3}", go.name, field.FieldType.Name, type.Name, field.Name));
							}
						}
					}
				}
			}
		}
	}
}
