/*
 * Applies a health change to an entity. Execute finds and caches the entity's HealthComponent and
 * passes valueHit to its IRefreshData. When health is not at its initial value, it updates the
 * health bar, shows the hit amount and reveals the HUD. StopExecution only hides the HUD. There is
 * no one-shot flag, so each Execute call applies the value again.
 */
using System;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    using util;
    [Serializable]
    public class HealthModifierEffect : BaseModifierEffect
    {
        private HealthComponent health;
        private int valueHit;

        public HealthModifierEffect() : base() {           
        }

        public HealthModifierEffect(HealthModifierEffect newData) : base(newData)
        {
            health = newData.health;
            valueHit = newData.valueHit;
        }

        public override BaseModifierEffect Clone()
        {
            return new HealthModifierEffect(this);
        }

        public override void Destroy()
        {
            base.Destroy();
            health = null;
        }

        /// <summary>
        /// Every float argument overwrites valueHit, truncated toward zero, so (12.9f, 4.2f) leaves
        /// 4.
        /// </summary>
        public override void SetParameters(params object[] args)
        {
            for(int x = 0; x < args.Length; x++)
            {
                if(args[x] is float)
                {
                    valueHit = (int)((float)args[x]);
                }
            }
        }

        public override void Reset()
        {
            
        }

        public override void Execute()
        {            
            if (entityController == null)
            {
                return;
            }

            if (health == null)
            {
                // The lookup stops at the first HealthComponent and runs only until one is cached.
                for (int x = 0; x < entityController.GetIComponents.Count; x++)
                {
                    HealthComponent found;
                    if ((found = (entityController.GetIComponents[x] as HealthComponent)) != null)
                    {
                        //found it
                        health = found;
                        break;
                    }
                }
            }

            health.IRefreshData(valueHit);

            // When health equals its initial value the HUD is left unchanged, so a change that
            // keeps health full shows nothing.
            if (health.GetHealth != health.GetInitialHealth)
            {
                entityController.GetCharacterVisuals.SetHealthValue(health.GetHealth, health.GetInitialHealth, true, null);
                entityController.GetCharacterVisuals.SetHit(valueHit);
                entityController.GetCharacterVisuals.ShowHudViewUI();                
            }
        }

        public override void StopExecution()
        {
            if (entityController == null)
            {
                return;
            }

            entityController.GetCharacterVisuals.HideHudViewUI();
        }

        public override void StopExecutionwithDestroy()
        {
            onFinished = null;
            StopExecution();
        }
    }
}
