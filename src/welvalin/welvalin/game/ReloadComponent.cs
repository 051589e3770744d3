/*
 * Runs a weapon reload for an entity as a blocking animation tied to its combat component.
 * InitComponent finds the character animation component and the reload animation and listens for
 * animation endings, and ISetData takes the CombatComponent and starts the component. IExecute
 * reloads through combat, blocks other animations and plays the reload clip and sound. When that
 * clip ends, the handler unblocks animations, posts an ammo HUD message, shows effects, allows the
 * next reload and runs any stored callback.
 */
#region

using System;
using System.Collections.Generic;
using global::welvalin.welvalin.data;
using global::welvalin.welvalin.parsedata;
using UnityEngine;

#endregion

namespace welvalin.welvalin.game
{
    public class ReloadComponent : BaseComponent
    {
        /// <summary>
        /// Looked up once; its Hash identifies the end of the reload clip, and its
        /// AnimationIsPlaying drives IIsBusy.
        /// </summary>
        private AnimationsParseJsonData animationReloadData;

        private CharacterAnimationsBase characterAnimationsBase;
        private CombatComponent combat;
        /// <summary>
        /// False from IExecute until the reload animation ends, so a second reload cannot start
        /// mid-animation.
        /// </summary>
        private bool canReload = true;
        /// <summary>
        /// Set by ICanForceReload and consumed by the next IExecute.
        /// </summary>
        private bool isForceReload;

        private System.Action onExecutedCall;

        /// <summary>
        /// One message instance is refilled for each reload end rather than allocated per post.
        /// </summary>
        private readonly EG_MessageUpdateAmmoHud messageUpdateAmmo = new EG_MessageUpdateAmmoHud();

        // Functions
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components,
            params object[] args)
        {
            entityId = data.GetUniqueId;

            // The last CharacterAnimationsBase in the list wins, and one must exist, since the
            // subscription below uses it.
            for (var i = 0; i < components.Count; i++)
            {
                if (!(components[i] is CharacterAnimationsBase))
                {
                    continue;
                }

                characterAnimationsBase = components[i] as CharacterAnimationsBase;
                if (animationReloadData == null)
                {
                    animationReloadData =
                        characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationReload);
                }
            }

            characterAnimationsBase.onAnimationEnded += OnAnimationHashEnded;
        }

        public override void ISetData(params object[] args)
        {
            base.ISetData(args);
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] is CombatComponent)
                {
                    combat = args[i] as CombatComponent;
                }
            }

            IStart();
        }

        public override void IDestroy()
        {
            onExecutedCall = null;
            // Unsubscribes so the animation component stops calling into this one after
            // destruction.
            if (characterAnimationsBase != null)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
            }
        }

        public override bool IIsBusy()
        { 
            return animationReloadData.AnimationIsPlaying;
        }

        public override void IReset()
        {
            base.IReset();
            onExecutedCall = null;
            canReload = true;
        }

        public override bool ICanExecute()
        {
            if (!canExecuteComponent)
            {
                return false;
            }

            // AnimIsBlocking also prevents a reload while another blocking animation runs.
            if (!canReload || characterAnimationsBase.AnimIsBlocking)
            {
                return false;
            }

            return combat.CanReload();
        }

        public override void IExecute()
        {
            base.IExecute();
            
            combat.HideEffects();

            if (isForceReload)
            {
                combat.ForceReloadWeapon();
            }
            else
            {
                combat.ReloadWeapon();
            }

            // Cleared so that only one IExecute is forced per successful ICanForceReload.
            isForceReload = false;
            
            canReload = false;
            // Other animations are blocked and stopped before the reload clip, so nothing
            // overrides it until it ends.
            characterAnimationsBase.AnimIsBlocking = true;
            characterAnimationsBase.StopAnimations();
            AnimationReload();
        }

        public override void IExecuteWithResponse(Action onExecuted)
        {
            onExecutedCall = onExecuted;
            IExecute();
        }

        /// <summary>
        /// Makes the same checks as ICanExecute but uses combat.CanForceReload, and a true result
        /// also arms isForceReload for the next IExecute.
        /// </summary>
        public bool ICanForceReload()
        {
            if (!canExecuteComponent)
            {
                return false;
            }

            if (!canReload || characterAnimationsBase.AnimIsBlocking)
            {
                return false;
            }

            if (!combat.CanForceReload())
            {
                return false;
            }
            
            isForceReload = true;
            return true;
        }

        private void OnAnimationHashEnded(int hash)
        {
            // The handler hears every ended animation, and only the reload clip's hash goes on.
            if (hash != animationReloadData.Hash)
            {
                return;
            }

            characterAnimationsBase.AnimIsBlocking = false;

            // After the reload, the HUD message carries the entity, the current and maximum ammo,
            // and the weapon id.
            messageUpdateAmmo.SetData(entityId, (uint) combat.GetCurrentAmmoFromWeapon(), combat.GetMaxAmmoAmountFromWeapon(), (uint) combat.GetCurrentWeaponId);
            EG_MessagesController<EG_MessageUpdateAmmoHud>.Post((int)GameEnums.MessageTypes.ReloadAmmoUI, messageUpdateAmmo);

            combat.ShowEffects();
            canReload = true;

            if (onExecutedCall != null)
            {
                // The callback runs once and is cleared, so a later reload without a response does
                // not repeat it.
                onExecutedCall.Invoke();
                onExecutedCall = null;
            }
        }

        private void AnimationReload()
        {
            characterAnimationsBase.PlayAnimation(animationReloadData);
            combat.GetCurrentWeapon().WeaponGO.PlayReloadSound();
        }
    }
}
