/*
 * Puts the entity into a stunned pose. On entry it stops movement and attacks, turns trails off,
 * resets the movement boost to 1.0, stops the current animations and plays the stun animation with
 * blocking on. Execute does nothing, and this class never clears AnimIsBlocking.
 */
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionStunned : AiBaseAction
    {
        private MovementBaseComponent movementBase = null;
        private CharacterAnimationsBase characterAnimationsBase = null;
        private CombatComponent combat = null;
        private AnimationsParseJsonData animationStunData;

        public AiActionStunned() : base() { }

        public AiActionStunned(System.Collections.Generic.List<string> parameters) : base(parameters) { }

        public override void Execute()
        {
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // The combat lookup has a break, so it keeps the first match. The movement and
            // animation lookup below has none, so it keeps the last match.
            if (combat == null)
            {
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
                    {
                        combat = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CombatComponent;
                        break;
                    }
                }
            }

            if (movementBase == null)
            {
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementBaseComponent;
                    }
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBase)
                    {
                        characterAnimationsBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsBase;
                        // The stun animation data is fetched only during this first-time lookup
                        // and reused on later entries.
                        animationStunData = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationStun);
                    }   
                }
            }

            // stop movement of entity and deactivate trails
            movementBase.IStop();
            combat.DoStopAttack();

            for (int j = 0; j < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; ++j)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[j].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[j].Clear();
            }

            // A new message is created on every entry rather than kept in a field.
            EG_MessageSetBoostMovement messageSetBoostMovement = new EG_MessageSetBoostMovement();
            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1.0f);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);

            // Stun animation, attack is blocked till recover of stun and animation finished
            characterAnimationsBase.AnimIsBlocking = true;
            // Existing parameters and animations are stopped first so the stun animation starts
            // from a clean state.
            characterAnimationsBase.StopAllAnimationsParameters();
            characterAnimationsBase.StopAnimations();
            characterAnimationsBase.PlayAnimation(true, animationStunData);

            // Attack cleanups
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            // Clears the NoMovement flag and the EndShoot2 trigger that the push attack sets, in
            // case the stun interrupted it.
            characterAnimationsBase.ResetTrigger(Constants.NakedStrings.AnimationEndShoot2);
        }


        public override void OnDestroy()
        {
            animationStunData = null;
            movementBase = null;
            combat = null;
            characterAnimationsBase = null;
            base.OnDestroy();
        }

    }
}
