/*
 * Base for scene states. OnEnter and OnExit set flags that callers can poll. LoadScene starts an
 * async Unity scene load and checks it on the core timer instead of awaiting it. Each check
 * reports progress to the caller's callback and schedules the next check until the operation is
 * done. Then OnSceneLoaded marks the scene as loaded and entered. The current operation is held in
 * loadOperation, so a newer LoadScene or a Destroy ends an older chain of checks.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using welvalin.welvalin.util;

namespace welvalin.welvalin.core
{
    public abstract class EG_Scene
    {
        #region FIELDS
        private bool enterCompleted;
        private bool exitCompleted;
        private bool sceneLoaded;
        private bool isAdditive;
        private AsyncOperation loadOperation;
        private Action<float> onLoadProgress;
        #endregion

        #region PROPERTIES
        public bool EnterCompleted
        {
            get { return enterCompleted; }
        }

        public bool ExitCompleted
        {
            get { return exitCompleted; }
        }

        public bool SceneLoaded
        {
            get { return sceneLoaded; }
        }

        public bool GetIsAdditive
        {
            get { return isAdditive; }
        }
        #endregion

        #region SCENE FLOW
        public virtual void OnEnter(bool isadditive = false)
        {
            isAdditive = isadditive;
            exitCompleted = false;
            sceneLoaded = false;
            enterCompleted = true;
        }

        public virtual void OnExit()
        {
            exitCompleted = true;
        }

        public virtual void Destroy()
        {
            loadOperation = null;
            onLoadProgress = null;
        }

        protected virtual void OnSceneLoaded()
        {
            // LoadScene cleared EnterCompleted, so it reads true again only once the load has
            // finished here.
            sceneLoaded = true;
            enterCompleted = true;
        }
        #endregion

        #region LOADING
        protected void LoadScene(string sceneName, Action<float> progress, bool additive)
        {
            isAdditive = additive;
            sceneLoaded = false;
            // Both flags stay false if LoadSceneAsync returns null, because the checks that would
            // set them never start.
            enterCompleted = false;
            onLoadProgress = progress;

            loadOperation = SceneManager.LoadSceneAsync(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            if (loadOperation == null)
            {
                Debug.LogError("Scene " + sceneName + " could not be loaded");
                return;
            }
            CheckLoadProgress(loadOperation);
        }

        private void CheckLoadProgress(AsyncOperation operation)
        {
            // A check scheduled for an operation that has since been replaced, or cleared by
            // Destroy or by completion, stops here without reporting.
            if (operation != loadOperation)
            {
                return;
            }

            if (operation.isDone)
            {
                loadOperation = null;
                if (onLoadProgress != null)
                {
                    // The last report is always exactly 1, whatever progress the previous check
                    // saw.
                    onLoadProgress(1f);
                }
                OnSceneLoaded();
                return;
            }

            if (onLoadProgress != null)
            {
                onLoadProgress(operation.progress);
            }
            // The lambda reaches the scene through the timer's Context rather than a captured
            // this. It passes the same operation, so the check above can reject it once it is
            // stale.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(CoreConstants.CORE_STEP, true, this, cacheAction => (cacheAction.Context as EG_Scene).CheckLoadProgress(operation));
        }
        #endregion

        #region FIND OBJECTS
        protected static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static T[] FindObjectsOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>();
        }
        #endregion
    }
}
