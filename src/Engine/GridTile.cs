using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
	/// <summary>
	/// An object standing on the grid. Changes of its status, place and visibility reach the
	/// object's components as OnGridTileStatusChanged(oldStatus), OnGridTileMoved(oldIndex) and
	/// OnGridTileHiddenChanged. It saves its place and prefab name with its object's Serializing.
	/// </summary>
	public class GridTile : MonoBehaviour
	{
		public enum Status
		{
			Normal,
			Preview,
			PreviewDestroy,
			Moving
		}

		public int gridSizeU = 1;
		public int gridSizeV = 1;

		private Status _status;
		private bool _hidden;
		private bool forget;

		public Grid grid { get; internal set; }

		public GridIndex index { get; internal set; } = GridIndex.Invalid;

		public GridSize originalSize
		{
			get { return new GridSize(gridSizeU, gridSizeV); }
		}

		/// <summary>
		/// The cells covered; tiles are never turned, so this is the original size.
		/// </summary>
		public GridSize size
		{
			get { return originalSize; }
		}

		public Status status
		{
			get { return _status; }
			set
			{
				if (_status != value)
				{
					Status oldStatus = _status;
					_status = value;
					SendMessage("OnGridTileStatusChanged", oldStatus, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public bool hidden
		{
			get { return _hidden; }
			set
			{
				if (_hidden != value)
				{
					_hidden = value;
					SendMessage("OnGridTileHiddenChanged", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public Renderer Renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider2D Collider2D
		{
			get { return GetComponent<Collider2D>(); }
		}

		/// <summary>
		/// Makes the tile drop its saved state when its object is destroyed.
		/// </summary>
		internal void ForgetOnDestroy()
		{
			forget = true;
		}

		private void OnSerialize(Dictionary<string, object> values)
		{
			values["prefab"] = name;
			values["u"] = index.u;
			values["v"] = index.v;
		}

		private void OnDestroy()
		{
			if (forget)
			{
				GetComponent<Serializing>().Delete();
			}
		}
	}
}
