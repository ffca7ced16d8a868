// Stand-in for the NGUI UI kit's UI2DSprite (not the real kit): a widget showing a Unity sprite.
using UnityEngine;

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;

	/// <summary>
	/// Sizes the widget to the sprite's rectangle.
	/// </summary>
	public override void MakePixelPerfect()
	{
		if (sprite2D == null) return;
		width = Mathf.RoundToInt(sprite2D.rect.width);
		height = Mathf.RoundToInt(sprite2D.rect.height);
	}
}
