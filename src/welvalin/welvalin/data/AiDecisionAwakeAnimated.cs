/*
 * Decision that plays the entity's activate animation on state entry, marks it as blocking, and
 * waits for the animation-ended event carrying that animation's hash. When the event arrives, the
 * block is lifted, the entity's components start and Check selects Action1; until then Check
 * selects Default.
 */
namespace welvalin.welvalin.data
{
    using System.Collections.Generic;
    using global::welvalin.welvalin.parsedata;
    using global::welvalin.welvalin.game;
    using global::welvalin.welvalin.util;

    [System.Serializable]
    public class AiDecisionAwakeAnimated : AiBaseDecision
    {
        private CharacterAnimationsBase characterAnimationsBase;
        private AnimationsParseJsonData animationAwake;
        private bool hasEnded = false;

        public AiDecisionAwakeAnimated()
        { }
        public AiDecisionAwakeAnimated(List<string> parameters)
            :base(parameters)
        { }
        public override void OnDestroy()
        {
            base.OnDestroy();

            if(characterAnimationsBase != null)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
            }
            animationAwake = null;
        }
        public override void OnEnterState()
        {
            // Reset before the animation starts, so an earlier entry's result is not reused.
            hasEnded = false;
            base.OnEnterState();

            // The animation component is searched on every entry. If several are present, the last
            // one in the list is used.
            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
            {
                if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBase)
                {
                    characterAnimationsBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsBase;
                    animationAwake = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationActivate);
                }
            }

            // One handler is added per entry and removed on exit; OnDestroy also removes it.
            characterAnimationsBase.onAnimationEnded += OnAnimationEnded;
            characterAnimationsBase.AnimIsBlocking = true;
            characterAnimationsBase.PlayAnimation(animationAwake);
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundAction();
        }
        public override void OnExitState()
        {
            base.OnExitState();
            characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
        }
        public override void Check()
        {
            if (hasEnded)
            {
                selectedTransition = AiBaseDecision.SelectedTransition.Action1;
            }
            else
            {
                selectedTransition = AiBaseDecision.SelectedTransition.Default;
            }
        }
        private void OnAnimationEnded(int hash)
        {
            // The event fires for every animation that ends, so other hashes are ignored.
            if(animationAwake.Hash != hash)
            {
                return;
            }
            characterAnimationsBase.AnimIsBlocking = false;
            hasEnded = true;
            aiState.EntityBehaviour.GetEntity.StartComponents();
        }
    }
}
