/*
 * Shared state and lifecycle for modifier effects. Init attaches the target entity, SetParameters
 * feeds typed arguments, Execute applies the effect, and StopExecution or StopExecutionwithDestroy
 * ends it. Subclasses use handlerId to pair an FX start message with its stop message, and reuse
 * the single messageHitFX object for every post.
 */
using System;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    using util;
    [Serializable]
    public abstract class BaseModifierEffect
    {
        protected Action onFinished;
        protected int handlerId;
        [SerializeField]
        protected EntityController entityController;

        /// <summary>
        /// Returns the runtime subclass name, e.g. "PoisonModifierEffect", rather than the base
        /// class name.
        /// </summary>
        public string Name { get { return this.GetType().Name; } }

        protected EG_MessageFX messageHitFX = new EG_MessageFX();        

        public BaseModifierEffect() { }
        /// <summary>
        /// Shallow copy: the clone shares the entity, the callback and the hit-FX message object
        /// with the source.
        /// </summary>
        public BaseModifierEffect(BaseModifierEffect newData)
        {
            entityController = newData.entityController;
            onFinished = newData.onFinished;
            handlerId = newData.handlerId;
            this.messageHitFX = newData.messageHitFX;
        }

        public virtual BaseModifierEffect Clone()
        {
            // Returns null unless a subclass overrides it.
            return null;
        }

        public void Init(EntityController entity)
        {
            this.entityController = entity;
        }

        //set variable data
        public virtual void SetParameters(params object[] args)
        {
            
        }

        //reset
        public abstract void Reset();

        //execute
        public abstract void Execute();

        public virtual void Destroy()
        {
            messageHitFX = null;
            handlerId = 0;
            onFinished = null;
            entityController = null;
        }

        //stop
        public abstract void StopExecution();

        //stop
        public abstract void StopExecutionwithDestroy();
    }
}
