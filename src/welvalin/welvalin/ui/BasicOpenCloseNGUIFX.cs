/*
 * Provides an open/close effect that only toggles the object's active state, optionally after a
 * delay. DoOpenEffect and DoCloseEffect store the caller's callback. They then either run
 * OpenEffect or CloseEffect at once, or schedule it on the EG_Core timer with this component as
 * context. Each effect then fires and clears its callback. EG_ScreenBase adds this component to a
 * screen that has no other IOpenCloseEffects.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;
namespace welvalin.welvalin.ui
{
    [System.Serializable]
    public class BasicOpenCloseNGUIFX : MonoBehaviour, IOpenCloseEffects
    {
        [SerializeField]
        private bool withClose = true;
        private System.Action OnOpenFXFinished;
        private System.Action OnCloseFXFinished;
        [SerializeField]
        private float delay;
        public void DoDestroy()
        {
            OnOpenFXFinished = null;
            OnCloseFXFinished = null;
        }
        public void DoReset()
        {
            OnOpenFXFinished = null;
            OnCloseFXFinished = null;
        }
        public void DoOpenEffect(System.Action onOpenFXFinished)
        {
            OnOpenFXFinished = onOpenFXFinished;
            if (delay != 0 )
            {
                // The lambda gets the component back through the timer's Context and casts it, so
                // it captures nothing from this call.
                EG_Singleton<EG_Core>.GetInstance().StartTimer(delay, true, this, (EG_Timer cacheAction) =>
                {
                    (cacheAction.Context as BasicOpenCloseNGUIFX).OpenEffect();
                });
            }
            else
            {
                // With no delay, the callback runs synchronously, before DoOpenEffect returns.
                OpenEffect();
            }
        }
        public void DoCloseEffect(System.Action onCloseFXFinished)
        {
            this.OnCloseFXFinished = onCloseFXFinished;
            if (delay != 0)
            {
                EG_Singleton<EG_Core>.GetInstance().StartTimer(delay, true, this, (EG_Timer cacheAction) =>
                {
                    (cacheAction.Context as BasicOpenCloseNGUIFX).CloseEffect();
                });
            }
            else
            {
                CloseEffect();
            }
        }
        private void OpenEffect() {
            if (withClose)
            {
                gameObject.SetActive(true);
            }
            TriggerOpenFinishedEvent();
        }
        private void CloseEffect()
        {
            if (withClose)
            {
                gameObject.SetActive(false);
            }
            TriggerCloseFinishedEvent();
            
        }

        private void TriggerOpenFinishedEvent()
        {
            // The callback is cleared after it runs, so a later effect cannot fire an old callback
            // again.
            if (OnOpenFXFinished != null) OnOpenFXFinished();
            OnOpenFXFinished = null;
        }
        private void TriggerCloseFinishedEvent()
        {
            if (OnCloseFXFinished != null) OnCloseFXFinished();
            OnCloseFXFinished = null;
        }

    }
}
