/*
 * Base MonoBehaviour for loading screens. Its virtual methods are empty, and it stores the fade-in
 * and fade-out callbacks that subclasses run when their fades end. It also holds a reusable
 * builder for progress text.
 */
using UnityEngine;
using System.Text;
using System;

namespace welvalin.welvalin.core
{
    public class LoadingScreen : MonoBehaviour
    {
        [SerializeField]
        protected GameObject loadingGOPanel;
        [SerializeField]
        protected GameObject cameraUI;

        //callbacks
        protected Action onFadeIn;
        protected Action onFadeOut;

        /// <summary>
        /// Subclasses override this and call base to release the stored callbacks.
        /// </summary>
        protected virtual void OnDestroy()
        {
            onFadeIn = null;
            onFadeOut = null;
        }

        public virtual void UpdateMessage(string message) { }
        public virtual void UpdateProgress(float progress) { }
        public virtual void ShowWithMesssage(string message) { }
        public virtual void ShowWithCallback(string message, System.Action onFinish = null) { }
        public virtual void OpenWithDefaults(string message = "", System.Action onFinish = null) { }
        public virtual void Open(string message, System.Action onFinish, float duration = 0.0f, float delay = 0.0f) { }
        public virtual void Close(System.Action onFinish, float duration = 0.0f, float delay =  0.0f) { }
        
        /// <summary>
        /// Both callback helpers check for null, so fades can finish with no callback stored.
        /// </summary>
        protected void FadeInFinishedCallback()
        {
            if (onFadeIn != null)
            {
                onFadeIn();
            }
        }

        protected void FadeOutFinishedCallback()
        {
            if (onFadeOut != null)
            {
                onFadeOut();
            }
        }

        /// <summary>
        /// A capacity of 8 holds strings like "100%" without growing.
        /// </summary>
        protected StringBuilder loadProgressString = new StringBuilder(8);
        protected readonly string percentage = "%";
    }
}
