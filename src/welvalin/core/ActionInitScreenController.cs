using UnityEngine;

using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using welvalin.welvalin.core;

namespace welvalin.core
{
  public class ActionInitScreenController : EG_BootAction
  {
    /// <summary>
    /// An EG_ScreensController must exist in the loaded scene; if none is found, screens is null
    /// and Init fails.
    /// </summary>
    protected override void DoStart ()
    {
      //get the screens controller in our scene just to remove the script from the inspector
      var screens = FindObjectOfType<EG_ScreensController> ();

      //set the screens controller in the core system
      EG_Singleton<EG_Core>.GetInstance().SetScreensController ( screens );

      //init the system
      screens.Init ();

      // Fixed 0.1 second wait before the next boot action starts.
      EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, this, cacheAction=> (cacheAction.Context as ActionInitScreenController).Wait () );
    }

    private void Wait()
    {
      Complete ();
    }
  }
}
