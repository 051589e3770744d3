/*
 * Base class for entity death handling. It locates the entity's health and hit components and
 * stores the killer id and count flag, which subclasses include in their removal messages. Each
 * subclass overrides Clone to build its copy through this copy-constructor chain.
 */
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using System.Collections.Generic;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public abstract class DeathComponent : BaseComponent
    {
        protected uint killerId;
        protected bool countThisEnemy;

        protected HealthComponent healthComponent;
        protected BaseHitComponent hitComponent;

        public DeathComponent()
        {
        }

        public DeathComponent(DeathComponent data)
        {
            healthComponent = data.healthComponent;
            hitComponent = data.hitComponent;
            killerId = data.killerId;
            countThisEnemy = data.countThisEnemy;
        }

        public DeathComponent(int value)
        {
        }

        public virtual DeathComponent Clone() { return null; }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            // When more than one component of a type is present, the last match wins; when none is
            // present, the field stays null.
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is HealthComponent)
                {
                    healthComponent = components[i] as HealthComponent;
                }
                if (components[i] is BaseHitComponent)
                {
                    hitComponent = components[i] as BaseHitComponent;
                }

            }
        }

        /// <summary>
        /// Stores the killer that subclasses report in RemoveEnemy, so it must be set before that
        /// message is built.
        /// </summary>
        public void SetKillerData(uint id)
        {
            killerId = id;
        }

        public void SetData(bool countEnemy)
        {
            countThisEnemy = countEnemy;
        }
    }
}
