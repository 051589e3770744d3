// Stand-in for the MobilePostProcessing asset component: screen effects are not drawn here, so the effect calls change nothing.
using UnityEngine;

public class MobilePostProcessing : MonoBehaviour
{
    public void DoBlurEffect(float blurAmount, float duration, int target)
    {
    }

    public void DoBlurEffect(float blurAmount, float duration, EG_DepthOfFieldV2Unity.BlurScreenTarget target)
    {
    }

    public void DoAlarmEffect(Texture alarmTexture)
    {
    }

    public void StopAlarmEffect()
    {
    }
}
