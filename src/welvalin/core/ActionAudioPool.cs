using UnityEngine;
using DG.Tweening;
using welvalin.welvalin.util;
using welvalin.welvalin.core;

namespace welvalin.core
{
  ///starting the third main action, when there's a boot a first loading
  public class ActionAudioPool : EG_BootAction
  {
    protected override void DoStart()
    {
      // Completion waits a fixed 0.1 seconds on the core timer, not for the sounds to finish
      // loading.
      EG_Singleton<EG_Core>.GetInstance().InitLoadAllSounds();

      //wait to complete initializing and then go to next action
      EG_Singleton<EG_Core>.GetInstance().StartTimer ( 0.1f, this, cacheAction=> (cacheAction.Context as ActionAudioPool).AllDone () );
    }

    //all the actions when the main first loading is completed are done
    private void AllDone()
    {
      Complete ();
    }
  }
}
