using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// The icons over a grid tile, by key. At each position only the icon of the highest priority
/// shows, and none while the tile is hidden.
/// </summary>
public class GridTileIcon : MonoBehaviour
{
	public enum IconPositioning
	{
		Top,
		TopLeft
	}

	private class Icon
	{
		public GameObject shown;
		public int priority;
		public IconPositioning positioning;
	}

	private readonly Dictionary<string, Icon> icons = new Dictionary<string, Icon>();

	/// <summary>
	/// The icons of the component's object, added when missing.
	/// </summary>
	public static GridTileIcon Instance(Component component)
	{
		GridTileIcon icon = component.GetComponent<GridTileIcon>();
		return icon != null ? icon : component.gameObject.AddComponent<GridTileIcon>();
	}

	public void SetIcon(string key, GameObject prefab, int priority, IconPositioning positioning)
	{
		SetIcon(key, prefab, priority, null, positioning);
	}

	/// <summary>
	/// Shows a copy of prefab under key, replacing the key's icon; onClick, if any, gets its clicks.
	/// </summary>
	public void SetIcon(string key, GameObject prefab, int priority, Clickable.ClickHandler onClick, IconPositioning positioning)
	{
		RemoveIcon(key);
		GameObject shown = Instantiate(prefab, transform);
		shown.name = key;
		GridTile tile = GetComponent<GridTile>();
		float top = Mathf.Max(tile.gridSizeU, tile.gridSizeV) * tile.grid.elementSize.y;
		shown.transform.localPosition = new Vector3(positioning == IconPositioning.TopLeft ? -top : 0f, top, -1f);
		if (onClick != null)
		{
			Clickable.Instance(shown).OnClickEvent += onClick;
		}
		icons[key] = new Icon { shown = shown, priority = priority, positioning = positioning };
		Refresh();
	}

	public void RemoveIcon(string key)
	{
		Icon icon;
		if (icons.TryGetValue(key, out icon))
		{
			icons.Remove(key);
			icon.shown.transform.parent = null;
			Destroy(icon.shown);
			Refresh();
		}
	}

	private void Refresh()
	{
		bool hidden = GetComponent<GridTile>().hidden;
		foreach (Icon icon in icons.Values)
		{
			bool top = true;
			foreach (Icon other in icons.Values)
			{
				top &= other == icon || other.positioning != icon.positioning || other.priority <= icon.priority;
			}
			icon.shown.SetActive(top && !hidden);
		}
	}

	private void OnGridTileHiddenChanged()
	{
		Refresh();
	}
}
