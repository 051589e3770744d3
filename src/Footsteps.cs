/*
 * On Awake, registers each footstep clip with the EG_Core singleton. PlaySound then cycles through
 * the clips in order.
 */
using UnityEngine;

using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;

public class Footsteps : MonoBehaviour
{
    [SerializeField]
    private AudioFile[] footStepsSound;
    private int soundUsed = 0;

    void Awake()
    {
        for (int i = 0; i < footStepsSound.Length; i++)
        {
            EG_Singleton<EG_Core>.GetInstance().SetId(footStepsSound[i]);
        }
    }

    private void PlaySound()
    {
        // For example, with 3 clips the calls play index 1, then 2, then 0. An empty array makes
        // the modulo throw DivideByZeroException.
        soundUsed = (soundUsed + 1) % footStepsSound.Length;
        EG_Singleton<EG_Core>.GetInstance().PlaySound(footStepsSound[soundUsed], footStepsSound[soundUsed].GetVolume(), false);
    }

}
