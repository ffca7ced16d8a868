// Stand-in for the NGUI UI kit's UISprite (not the real kit): an atlas sprite name with flip, drawn nowhere.
public class UISprite : UIWidget
{
	public enum Flip
	{
		Nothing, Horizontally,
	}

	public string spriteName;
	public Flip flip = Flip.Nothing;
}
