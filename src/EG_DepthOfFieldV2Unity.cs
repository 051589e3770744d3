/// <summary>
/// Depth of field blur settings; BlurScreenTarget says which part of the screen the post-processing
/// blur (MobilePostProcessing.DoBlurEffect) acts on.
/// </summary>
public class EG_DepthOfFieldV2Unity
{
    public enum BlurScreenTarget
    {
        Background
    }
}
