// Stand-in for NGUI's UISlider: a progress bar the player can move.
public class UISlider : UIProgressBar
{
}
