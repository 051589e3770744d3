/*
 * Base for start-up steps: StartAction runs the subclass's DoStart only on its first call, and the
 * subclass calls Complete when done, which invokes the stored callback with this action at most
 * once.
 */
using System;
using UnityEngine;

namespace welvalin
{
    public abstract class EG_BootAction : MonoBehaviour
    {
        #region FIELDS
        private Action<EG_BootAction> onCompleted;
        private bool isStarted;
        private bool isCompleted;
        #endregion

        #region METHODS
        public void StartAction(Action<EG_BootAction> onActionCompleted)
        {
            if (isStarted)
            {
                return;
            }
            isStarted = true;
            onCompleted = onActionCompleted;
            DoStart();
        }

        protected abstract void DoStart();

        protected void Complete()
        {
            if (isCompleted)
            {
                return;
            }
            isCompleted = true;

            // The field is cleared before the call so the action drops its reference to the
            // delegate once it has been used.
            Action<EG_BootAction> callback = onCompleted;
            onCompleted = null;
            if (callback != null)
            {
                callback(this);
            }
        }
        #endregion
    }
}
