// Stand-in for the NGUI UI kit's UILabel (not the real kit): holds its text.
public class UILabel : UIWidget
{
	public string text = string.Empty;
}
