using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A bunch of miscellaneous stuff that isn't worth implementing better
/// </summary>
public static class RWUtilities
{
	public static System.Random random = new System.Random();
	
	/// <summary>
	/// Used to show a hi-res sprite image of the building in an Image component
	/// </summary>
	/// <param name="building"></param>
	/// <param name="destinationSprite"></param>
	/// <param name="parentWidget"></param>
	public static void ShowBuildingIn(RWBuilding building, UI2DSprite destinationSprite, UIWidget parentWidget)
	{
		ShowBuildingIn(building.Tile, destinationSprite, parentWidget);
	}
	
	/// <summary>
	/// Used to show a hi-res sprite image of the building in an Image component
	/// </summary>
	/// <param name="gridtile"></param>
	/// <param name="destinationSprite"></param>
	/// <param name="parentWidget"></param>
	public static void ShowBuildingIn(Engine.GridTile gridtile, UI2DSprite destinationSprite, UIWidget parentWidget)
	{
		SpriteRenderer spRend = gridtile.GetComponent<SpriteRenderer>();
		Sprite sp = spRend.sprite;
		
		if(gridtile.gridSizeU != gridtile.gridSizeV) {
			// Calculate scaling
			int width = gridtile.gridSizeU;
			int depth = gridtile.gridSizeV;
			// For a 2x4 footprint the scale is (2+4)/(2*4) = 0.75. Only the width of the rect
			// shrinks, and the offset moves the picture toward the deeper side.
			float scale = (width+depth)/(2f * Mathf.Max(width, depth));
			
			// scale the entire thing down by that
			Rect scaledRect = new Rect(sp.rect);
			scaledRect.width *= scale;
			
			// Then move it to the right if it's wider than deep, otherwise
			// move it to the left
			float offset = sp.rect.width * (1-scale) / 2;
			if(width<depth) {
				offset *= -1;
			}
			PutImageInWidget(sp, scaledRect, offset, parentWidget, destinationSprite);
		}
		else {
			PutImageInWidget(sp, parentWidget, destinationSprite);
		}
	}
	
	public static void PutImageInWidget(Sprite sprite, UIWidget widget, UI2DSprite image)
	{
		PutImageInWidget(sprite, sprite.rect, 0, widget, image);
	}
	
	public static void PutImageInWidget(Sprite sprite, Rect spriteRect, float offset, UIWidget widget, UI2DSprite image)
	{
		image.sprite2D = sprite;
		image.MakePixelPerfect();
		// Scales by the smaller ratio so the picture fits inside the widget while keeping its
		// aspect ratio. A 200x100 sprite in a 100x100 widget becomes 100x50.
		float ws = widget.width/spriteRect.width;
		float hs = widget.height/spriteRect.height;
		float scale = Math.Min(hs, ws);
		image.width = (int)(scale*spriteRect.width);
		image.height = (int)(scale*spriteRect.height);
		
		// Offset image a bit to match outer house
		Vector3 pos = image.transform.localPosition;
		image.transform.localPosition = new Vector3(spriteRect.x + scale*offset, pos.y);
	}

	public static long Max(params long[] numbers) {
		return numbers.Max();
	}

	/// <summary>
	/// Returns the percentage change, with integer division rounding toward zero: 50 to 75 gives
	/// 50. An oldVal of 0 throws DivideByZeroException.
	/// </summary>
	public static int GetPercentualIncrease(int oldVal, int newVal){
		return (newVal * 100 / oldVal) - 100;
	}
	
	public static long GetPercentualIncrease(long oldVal, long newVal){
		return (newVal * 100 / oldVal) - 100;
	}

    /// <summary>
    /// Collects the keys first, because removing entries while enumerating the dictionary would
    /// invalidate the enumerator.
    /// </summary>
    public static void DictRemoveByValue<TKey,TValue>(this IDictionary<TKey, TValue> dictionary, Predicate<TValue> match)
    {
        List<TKey> keysToRemove = new List<TKey>();
        foreach (var item in dictionary)
        {
            if (match(item.Value))
                keysToRemove.Add(item.Key);
        }

        foreach(var key in keysToRemove)
            dictionary.Remove(key);
    }
}
