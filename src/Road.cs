/*
 * Makes a road tile react to clicks and grid state. Start subscribes OnClick to a Clickable, and
 * OnDestroy unsubscribes if one is present. Status changes set the sprite's transparency and tint,
 * and Normal tiles move to the grid's far depth.
 */
using UnityEngine;
using Engine;

[RequireComponent(typeof(GridTile))]
public class Road : MonoBehaviour
{
 	[SelfReference] public GridTile 			tile;
	[SelfReference(true)] public RoadOverlayController 	overlay;
	public int walkerPreference = 10;
	
	#region Events

	protected virtual void Awake ()
	{
	}
	
	protected virtual void Start ()
	{
		Clickable.Instance(this).OnClickEvent += OnClick;
	}

	protected virtual void OnDestroy()
	{
		Clickable click = GetComponent<Clickable>();
		if(click != null)
			click.OnClickEvent -= OnClick;
	}
	
	#endregion
	
	#region Tile Methods
	
	public void OnGridTileStatusChanged(GridTile.Status oldStatus)
	{	
		UpdateTransform();
		
		Color c = Color.white;
		// Preview, destroy-preview and moving tiles draw at half alpha; PreviewDestroy also zeroes
		// green and blue, leaving a red tint.
		if(tile.status == GridTile.Status.Preview || tile.status == GridTile.Status.PreviewDestroy || tile.status == GridTile.Status.Moving)
			c.a = 0.5f;
		else
			c.a = 1f;
		if(tile.status == GridTile.Status.PreviewDestroy)
		{
			c.g = 0f;
			c.b = 0f;
		}
		GetComponent<SpriteRenderer>().color = c;
	}
	
	public void OnGridTileMoved(GridIndex oldIndex)
	{
		UpdateTransform();
	}
	
	private void UpdateTransform()
	{
		// Other statuses keep their current z.
		if(tile.status == GridTile.Status.Normal)
		{
			Vector3 v = this.transform.localPosition;		
			v.z = tile.grid.zFar;
			transform.localPosition = v;
		}
	}
	
	#endregion
	
	#region Interaction
	
	protected virtual void OnClick(GameObject go)
	{
		// Clicks with no overlay do nothing.
		if(overlay != null)
		{
			IXBERO.Core.SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.OnClick(overlay);
		}
	}
	
	#endregion
}
