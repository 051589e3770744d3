/*
 * Decision that listens for hit messages while its state is active. It selects Action1 once a hit
 * qualifies: addressed to this entity, not sent by it, from another group, and landing while the
 * entity is alive. Check does nothing, so a handler's choice persists until the next entry resets
 * it to Default. Observers are added on entry and removed on exit and on destroy.
 */
namespace welvalin.welvalin.data
{
    using System.Collections.Generic;
    using global::welvalin.welvalin.util;
    using static GameEnums;

    [System.Serializable]
    public class AiDecisionDetectDamageReceived : AiBaseDecision
    {
        public AiDecisionDetectDamageReceived()
        { }
        public AiDecisionDetectDamageReceived(List<string> parameters)
            : base(parameters)
        { }

        public override void OnEnterState()
        {
            base.OnEnterState();
            EG_MessagesController<EG_MessageHitCharacters>.AddObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);

            EG_MessagesController<EG_MessageHitModifierCharacters>.AddObserver((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, OnHitWithModifier);
            // Reset after subscribing, so a hit from an earlier entry does not carry over.
            selectedTransition = AiBaseDecision.SelectedTransition.Default;
        }
        public override void OnExitState()
        {
            base.OnExitState();
            EG_MessagesController<EG_MessageHitCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);
            EG_MessagesController<EG_MessageHitModifierCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, OnHitWithModifier);
        }
        public override void Check()
        { }
        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessageHitCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);
            EG_MessagesController<EG_MessageHitModifierCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, OnHitWithModifier);
            base.OnDestroy();
        }

        #region v MESSAGES
        private void OnHitReceived(EG_MessageHitCharacters message)
        {
            // A hit this entity sent to itself is ignored.
            if (aiState.EntityBehaviour.GetEntity.IGetId.Equals(message.SenderId))
            {
                return;
            }
            if (!aiState.EntityBehaviour.GetEntity.IGetId.Equals(message.ReceiverId))
            {
                return;
            }

            //The entity who produce the damage is the same group that receive as hit, so nothing should happen
            if(message.Group != GameEnums.GroupTypes.MixedPlEne && aiState.EntityBehaviour.GetEntity.GetData.GetGroupType == message.Group)
            {
                return;
            }
            //Dead entities are not allowed to be damaged anymore
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            // Selection only moves to Action1 here, and nothing but the next entry sets it back.
            selectedTransition = AiBaseDecision.SelectedTransition.Action1;
        }
        private void OnHitWithModifier(EG_MessageHitModifierCharacters message)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetId.Equals(message.SenderId))
            {
                return;
            }
            if (!aiState.EntityBehaviour.GetEntity.IGetId.Equals(message.ReceiverId))
            {
                return;
            }

            //The entity who produce the damage is the same group that receive as hit, so nothing should happen
            if (aiState.EntityBehaviour.GetEntity.GetData.GetGroupType == message.Group)
            {
                return;
            }
            //Dead entities are not allowed to be damaged anymore
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            selectedTransition = AiBaseDecision.SelectedTransition.Action1;
        }
        #endregion ^ MESSAGES
    }
}
