// Stand-in for the NGUI UI kit's UIWidget (not the real kit): size, pivot, depth, colour and anchors, drawn nowhere.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		Center, BottomLeft, BottomRight,
	}

	public class AnchorPoint
	{
		public int absolute;
	}

	public Pivot pivot = Pivot.Center;
	public int depth;
	public Color color = Color.white;
	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();

	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	public int width
	{
		get { return mWidth; }
		set { mWidth = value < 2 ? 2 : value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value < 2 ? 2 : value; }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	public virtual void MakePixelPerfect()
	{
	}
}
