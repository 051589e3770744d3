/*
 * Fires the entity's primary weapon once checks on animation blocking, ammo and the combat
 * component's attack readiness pass. It shows the weapon, starts the shoot clip, performs the
 * attack and pushes the rigidbody back with the weapon's knock-back force. The end-shoot clip then
 * plays once the combat component reports attacking, found by a timer polling every 0.03 seconds.
 * IStop instead schedules a single check 0.06 seconds later. InitComponent must find the animation
 * and movement components before ISetData names the shoot clip, since the lookup goes through
 * them.
 */
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class ShootAnimationComponent : BaseComponent
    {
        AnimationsParseJsonData animationShoot              = null;
        AnimationsParseJsonData animationEndShoot           = null;
        CombatComponent combat                              = null;
        Transform tr                                        = null;
        CharacterAnimationsBase characterBaseAnimations     = null;
        MovementBaseComponent movementBaseComponent         = null;
        EntityController entityController                   = null;
        /// <summary>
        /// Shared by the polling chain and the stop check, so starting either one cancels whatever
        /// is pending.
        /// </summary>
        uint timerEndShootId                                = 0;

        //Main component methods
        public override void InitComponent(Transform transform,
                                           EntityData data,
                                           List<BaseComponent> components,
                                           params object[] args)
        {
            tr                                              = transform;
            entityId                                        = data.GetUniqueId;

            entityController                                = transform.gameObject.GetComponent<EntityController>();

            for (int i = 0; i < components.Count; i++)
            {
                BaseComponent component = components[i];

                // If several components match a type, the last one in the list is kept.
                if (component is MovementBaseComponent)
                {
                    movementBaseComponent = component as MovementBaseComponent;
                }
                if (component is CharacterAnimationsBase)
                {
                    characterBaseAnimations = component as CharacterAnimationsBase;
                }
            }
        }


        public override void IDestroy()
        {
            animationEndShoot               = null;
            animationShoot                  = null;
            characterBaseAnimations         = null;
            movementBaseComponent           = null;
            entityController                = null;

            base.IDestroy();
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
                    // Only the first string argument is used, since later ones fail the null
                    // check. It names the shoot clip, while the end-shoot clip always comes from
                    // the fixed constant.
                    animationShoot = characterBaseAnimations.GetAnimationByVariableName(arg as string);
                    animationEndShoot = characterBaseAnimations.GetAnimationByVariableName(Constants.NakedStrings.AnimationEndShoot);
                }
            }

            // IStart runs on every ISetData call, after the data is stored.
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

            // Refuses while the animations are held through AnimIsBlocking, a flag the roll and
            // secondary shoot components set.
            if (characterBaseAnimations.AnimIsBlocking == true)
            {
                return false;
            }

            if (combat.CheckAmmo() == false)
            {
                return false;
            }

            // Readiness is asked for the currently selected weapon id.
            if (combat.CheckAttack(combat.GetCurrentWeaponId) == true)
            {
                return true;
            }
            return false;
        }

        public override void IExecute()
        {
            base.IExecute();

            combat.ShowCurrentWeapon();
            // Other clips are stopped so the shoot clip can start.
            characterBaseAnimations.StopAnimations();
            AnimationShoot(true);
            combat.DoAttack(tr);
            // The explosion point sits one forward unit in front of the entity's center, so the
            // impulse drives the body backwards. The radius is 1.0, and the 0.001 upwards modifier
            // keeps the push almost level.
            movementBaseComponent.GetRigidbody.AddExplosionForce(combat.GetCurrentWeapon().WeaponStats.KnockBackForce, entityController.IGetCenterTransformPosition + tr.forward, 1.0f, 0.001f, ForceMode.Impulse);
            // Starts the wait for the attacking state that ends the shoot clip.
            EndShootState();
        }

        public override void IStop()
        {
            base.IStop();
            EndShootingAnimation();
        }

        //Main methods from baseComponent
        private void AnimationShoot(bool isactive)
        {
            if (isactive == true)
            {
                // A shoot clip that is already playing is not restarted, so rapid shots leave it
                // running.
                if (characterBaseAnimations.GetAnimationIsPlaying(animationShoot.Hash) == false)
                {
                    characterBaseAnimations.SetBool(Constants.NakedStrings.AnimationEndShoot,false);
                    characterBaseAnimations.PlayAnimation(animationShoot);
                }
            }
            else
            {
                // The end clip plays, and the shoot clip is marked as no longer playing under its
                // constant name.
                characterBaseAnimations.PlayAnimation(animationEndShoot);
                characterBaseAnimations.SetAnimationIsPlaying(Constants.NakedStrings.AnimationShoot1, false);
            }
        }

        void EndShootingAnimation()
        {
            // Replaces any pending poll, so only one callback is queued.
            EG_Core.GetInstance().StopTimerWithID(timerEndShootId);
            timerEndShootId = EG_Core.GetInstance().StartTimerId(0.06f,this,(cacheAction => { (cacheAction.Context as ShootAnimationComponent).EndShootState(false); }));
        }

        /// <summary>
        /// Plays the end-shoot animation once the combat component reports attacking. After a shot
        /// this polls every 0.03 seconds until then, one chain at a time; after a stop it checks once.
        /// </summary>
        void EndShootState(bool waitForAttack = true)
        {
            if (combat.CheckIfIsAttacking() == true)
            {
                // Ends the clip; no further timer is started on this path.
                AnimationShoot(false);
            }
            else if (waitForAttack == true)
            {
                EG_Core.GetInstance().StopTimerWithID(timerEndShootId);
                timerEndShootId = EG_Core.GetInstance().StartTimerId(0.03f,this,(cacheAction => { (cacheAction.Context as ShootAnimationComponent).EndShootState(); }));
            }
        }
    }
}
