// Stand-in for the Unity engine's Transform (not the real engine): parent and ordered children, Find by name or path, local and world positions (rotation ignored).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each transform's parent and ordered child list, and works out world scale and position
	/// by walking up the parents, multiplying scales and adding scaled local positions. Reparenting
	/// moves the transform between child lists, can keep world values, and refreshes the subtree
	/// only when its active state changes.
	/// </summary>
	public class Transform : Component
	{
		internal Transform parentTf;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		// Setting the parent keeps the local values.
		public Transform parent
		{
			get { return parentTf; }
			set { SetParentInternal(value, false); }
		}

		public void SetParent(Transform parent)
		{
			SetParentInternal(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			SetParentInternal(parent, worldPositionStays);
		}

		internal void SetParentInternal(Transform value, bool worldPositionStays)
		{
			if ((object)value == parentTf) return;
			Vector3 worldPos = position;
			Vector3 worldScale = WorldScale;
			bool wasActive = go.activeInHierarchy;
			if ((object)parentTf != null) parentTf.children.Remove(this);
			parentTf = value;
			if ((object)value != null) value.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPos;
				Vector3 s = (object)value == null ? Vector3.one : value.WorldScale;
				localScale = new Vector3(Divide(worldScale.x, s.x), Divide(worldScale.y, s.y), Divide(worldScale.z, s.z));
			}
			if (wasActive != go.activeInHierarchy) go.RefreshSubtree();
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// The child of that name, or the descendant at the path "a/b"; inactive ones too.
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.go.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null) return null;
				current = next;
			}
			return current;
		}

		public void DetachChildren()
		{
			foreach (Transform child in children.ToArray()) child.SetParentInternal(null, true);
		}

		public Vector3 localPosition { get; set; }

		// World position: the parent's position plus its world scale times the local position.
		public Vector3 position
		{
			get
			{
				if ((object)parentTf == null) return localPosition;
				Vector3 p = parentTf.position;
				Vector3 s = parentTf.WorldScale;
				return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z);
			}
			set
			{
				if ((object)parentTf == null)
				{
					localPosition = value;
					return;
				}
				Vector3 p = parentTf.position;
				Vector3 s = parentTf.WorldScale;
				localPosition = new Vector3(Divide(value.x - p.x, s.x), Divide(value.y - p.y, s.y), Divide(value.z - p.z, s.z));
			}
		}

		internal Vector3 WorldScale
		{
			get
			{
				if ((object)parentTf == null) return localScale;
				Vector3 s = parentTf.WorldScale;
				return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
			}
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Vector3 localScale { get; set; } = Vector3.one;

		public Quaternion localRotation { get; set; }
	}
}
