using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Health of an entity. SetData adds the value (damage comes negative, healing positive);
    /// healing stops at the initial health, damage at zero.
    /// </summary>
    [Serializable]
    public class HealthComponent : BaseComponent
    {
        private int health;
        private int initialHealth;

        public HealthComponent()
        {
        }

        public HealthComponent(HealthComponent data) : base(data)
        {
            health = data.health;
            initialHealth = data.initialHealth;
        }

        public int GetHealth
        {
            get { return health; }
        }

        public int GetInitialHealth
        {
            get { return initialHealth; }
        }

        #region IComponent

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            entityId = data.GetUniqueId;
            initialHealth = (int)data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.HealthAttr);
            health = initialHealth;
        }

        /// <summary>
        /// A uint is the initial health and an int the current one; with no (or a zero) uint the
        /// int is both.
        /// </summary>
        public override void ISetData(params object[] args)
        {
            uint initial = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is uint)
                {
                    initial = (uint)args[i];
                }
                else if (args[i] is int)
                {
                    health = (int)args[i];
                }
            }
            initialHealth = initial > 0 ? (int)initial : health;
        }

        public override void IRefreshData(params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is int)
                {
                    SetData((int)args[i]);
                    return;
                }
            }
        }

        public override void IReset()
        {
            base.IReset();
            health = initialHealth;
        }

        #endregion

        public void SetData(int value)
        {
            health += value;
            if (health < 0)
            {
                health = 0;
            }
            else if (value > 0 && health > initialHealth)
            {
                health = initialHealth;
            }
        }
    }
}
