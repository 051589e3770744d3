/*
 * Uses the secondary weapon in slot 0. It hides effects, shows the secondary weapon, blocks other
 * animations and plays the secondary clip, then performs the secondary attack after the clip's
 * offset time. How the block is lifted and the weapons swapped back depends on the weapon. A
 * throwable one waits for the animation component's end event for this clip. Any other weapon uses
 * a 0.5 second timer, and the end event is then ignored. The end-event subscription is added in
 * InitComponent and removed in IDestroy.
 */
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class ShootSecondaryAnimationComponent : BaseComponent
	{
        AnimationsParseJsonData animationShoot              = null;
        /// <summary>
        /// True while the 0.5 second timer owns the cleanup, so OnAnimationHashEnded leaves it
        /// alone.
        /// </summary>
        bool animationIsDelayedCallback                     = false;
        CombatComponent combat                              = null;
        Transform tr                                        = null;
        CharacterAnimationsBase characterBaseAnimations     = null;

        //Main component methods
        public override void InitComponent(Transform transform,
                                           EntityData data,
                                           List<BaseComponent> components,
                                           params object[] args)
        {
            tr                                              = transform;
            entityId                                        = data.GetUniqueId;

            for (int i = 0; i < components.Count; i++)
            {
                BaseComponent component = components[i];

                if (component is CharacterAnimationsBase)
                {
                    characterBaseAnimations = component as CharacterAnimationsBase;
                }
            }

            // Requires the component list to contain a CharacterAnimationsBase; the handler stays
            // subscribed until IDestroy removes it.
            characterBaseAnimations.onAnimationEnded += OnAnimationHashEnded;
        }

		public override void IDestroy()
		{
            if (characterBaseAnimations != null)
            {
                characterBaseAnimations.onAnimationEnded -= OnAnimationHashEnded;
            }
        }

        public override bool IIsBusy()
        {
            return animationShoot.AnimationIsPlaying;
        }


        public override void ISetData(params object[] args)
        {
            base.ISetData(args);

            for (int i = 0; i < args.Length; ++i)
            {
                object arg = args[i];
                if (arg is CombatComponent)
                {
                    combat = arg as CombatComponent;
                }
                else if (arg is string &&
                         animationShoot == null)
                {
                    // Only the first string argument sets the clip; later strings fail the null
                    // check.
                    animationShoot = characterBaseAnimations.GetAnimationByVariableName(arg as string);
                }
            }

            IStart();
        }

        /// <summary>
        /// Check if the input can be passed to the components
        /// </summary>
        public override bool ICanExecute()
        {
            // Execute external inputs
            if (canExecuteComponent == false)
            {
                return false;
            }

            if (characterBaseAnimations.AnimIsBlocking == true)
            {
                return false;
            }

            // Ammo and readiness are checked for secondary slot 0 only.
            if (combat.CheckSecondaryWeaponAmmo(0) == false)
            {
                return false;
            }

            if (combat.CheckSecondaryAttack(0) == true)
            {
                return true;
            }
            return false;
        }

        public override void IExecute()
        {
            base.IExecute();

            combat.HideEffects();

            // Both branches show the weapon, play the clip and schedule the attack at the clip's
            // OffsetAnimation; they differ only in which path lifts the block afterwards.
            if (combat.CheckIfWeaponIsThrowable(0) == true)
            {
                combat.ShowSecondaryWeapon();
                // Clears the delayed flag, so the clip's end event does the cleanup.
                OnShootSecondaryDone();
                EG_Core.GetInstance().StartTimer(animationShoot.OffsetAnimation, this, (cacheAction => { (cacheAction.Context as ShootSecondaryAnimationComponent).ShootSecondaryDelayed(); }));
            }
            else
            {
                combat.ShowSecondaryWeapon();
                // Sets the delayed flag, so the end event is ignored and EndShootSecondary runs
                // after 0.5 seconds.
                OnShootSecondaryDoneDelayed();
                EG_Core.GetInstance().StartTimer(animationShoot.OffsetAnimation, this, (cacheAction => { (cacheAction.Context as ShootSecondaryAnimationComponent).ShootSecondaryDelayed(); }));
            }
        }

        public override void IStop()
        {
            base.IStop();
            // Only stops the clips; blocking and weapon visibility are left to the end event or
            // the timer.
            characterBaseAnimations.StopAnimations();
        }

        void ShootSecondaryDelayed()
        {
            // Blocking is not set again here, because the animation-end
            // callback or the 0.5 second timer may already have cleared it.
            combat.DoAttackSecondary(tr);
        }

        void OnShootSecondaryDone()
        {
            animationIsDelayedCallback              = false;
            characterBaseAnimations.AnimIsBlocking  = true;
            AnimationSecondaryShoot(true);
        }

        void OnShootSecondaryDoneDelayed()
        {
            animationIsDelayedCallback              = true;
            characterBaseAnimations.AnimIsBlocking  = true;
            AnimationSecondaryShoot(true);
            EG_Core.GetInstance().StartTimer(0.5f, this, (cacheAction => { (cacheAction.Context as ShootSecondaryAnimationComponent).EndShootSecondary(); }));
        }

        void EndShootSecondary()
        {
            AnimationSecondaryShoot(false);

            characterBaseAnimations.AnimIsBlocking              = false;

            combat.HideSecondaryWeapon();
            combat.ShowCurrentWeapon();
            combat.ShowEffects();

            // Cleared so a later end event for this clip is handled again.
            animationIsDelayedCallback = false;
        }

        void OnAnimationHashEnded(int hash)
        {
            if (animationShoot.Hash != hash)
            {
                return;
            }

            // For non-throwable weapons the timer path does the cleanup instead.
            if(animationIsDelayedCallback == true)
            {
                return;
            }

            // Same restoration as EndShootSecondary, without the play call with false and without
            // touching the flag.
            characterBaseAnimations.AnimIsBlocking = false;
            combat.HideSecondaryWeapon();
            combat.ShowCurrentWeapon();
            combat.ShowEffects();
        }

        //Main methods from baseComponent
        void AnimationSecondaryShoot(bool isactive)
        {
            characterBaseAnimations.PlayAnimation(isactive, animationShoot, null);
        }
    }
}
