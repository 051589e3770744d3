/*
 * Base class whose virtual I* hooks do nothing by default, so subclasses override only the ones
 * they need. The one behaviour it keeps is the canExecuteComponent flag, which ICanExecute
 * reports. The flag is off until IStart and is cleared again by IStop and IDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Root of the entity components: plain objects created by name, held in the entity's list and
    /// driven by EntityController through the I* calls. IStart allows execution and IStop stops it.
    /// </summary>
    [Serializable]
    public abstract class BaseComponent
    {
        protected uint entityId;
        protected bool canExecuteComponent;

        public BaseComponent()
        {
        }

        /// <summary>
        /// Copies only the id and the execute flag from the other component.
        /// </summary>
        public BaseComponent(BaseComponent data)
        {
            entityId = data.entityId;
            canExecuteComponent = data.canExecuteComponent;
        }

        public virtual uint GetId
        {
            get { return entityId; }
        }

        #region IComponent

        public virtual void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
        }

        public void InitComponent(Transform transform, EntityData data)
        {
            // Passes a fresh empty list, so overrides never receive a null components list from
            // this overload.
            InitComponent(transform, data, new List<BaseComponent>());
        }

        public virtual void ISetData(params object[] args)
        {
        }

        public virtual void IRefreshData(params object[] args)
        {
        }

        public virtual void IUpdateData(EntityData data)
        {
        }

        public virtual void IUpdate(float time = 0)
        {
        }

        public virtual void IStart()
        {
            canExecuteComponent = true;
        }

        public virtual void IStop()
        {
            canExecuteComponent = false;
        }

        public virtual void IReset()
        {
        }

        public virtual void IResetForPool()
        {
        }

        public virtual void IExecute()
        {
        }

        public virtual void IExecuteWithResponse(Action onExecuted)
        {
            // The callback runs right after IExecute returns, whether or not ICanExecute is true.
            // Overrides that finish later have to call it themselves.
            IExecute();
            if (onExecuted != null)
            {
                onExecuted();
            }
        }

        public virtual bool ICanExecute()
        {
            return canExecuteComponent;
        }

        public virtual bool IIsBusy()
        {
            return false;
        }

        public virtual void IGamePaused(bool ispaused)
        {
        }

        public virtual void IDestroy()
        {
            canExecuteComponent = false;
        }

        #endregion

        public static implicit operator bool(BaseComponent component)
        {
            // Lets code write if (component) as a null test. The comparison is by reference, since
            // == is not overloaded here.
            return component != null;
        }

        protected static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
    }
}
