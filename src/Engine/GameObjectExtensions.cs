using UnityEngine;

namespace Engine
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Makes child a child of parent: Custom keeps the child's own offset, any other alignment
		/// puts it on the parent's pivot.
		/// </summary>
		public static void AttachChildTransform(this GameObject parent, GameObject child, SpriteAlignment alignment)
		{
			child.transform.SetParent(parent.transform, false);
			if (alignment != SpriteAlignment.Custom)
			{
				child.transform.localPosition = Vector3.zero;
			}
		}
	}
}
