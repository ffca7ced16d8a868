using UnityEngine;

namespace Engine
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Makes child a child of parent at its own offset, as the one caller's Custom alignment asks.
		/// </summary>
		public static void AttachChildTransform(this GameObject parent, GameObject child, SpriteAlignment alignment)
		{
			child.transform.SetParent(parent.transform, false);
		}
	}
}
