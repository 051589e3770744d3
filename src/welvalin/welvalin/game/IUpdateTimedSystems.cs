/*
 * Per-tick update (time defaults to 0), pause toggle and teardown.
 */
using UnityEngine;


namespace welvalin.welvalin.game
{
    public interface IUpdateTimedSystems
    {
        void IOnUpdate(float time = 0);
        void IOnGamePaused(bool ispaused);
        void IDestroy();
    }
}
