// Stand-in for the NGUI UI kit's UISlider (not the real kit): a progress bar the player drags.
public class UISlider : UIProgressBar
{
}
