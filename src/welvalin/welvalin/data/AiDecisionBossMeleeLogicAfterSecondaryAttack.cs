/*
 * Runs after the melee boss's secondary attack. It restores the boss's shield-hit component and
 * picks a transition from the last destroyed boss part. The component is found once by scanning
 * the entity's components and kept until OnDestroy clears it. The part id comes from a handler
 * subscribed in the parameter constructor and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeLogicAfterSecondaryAttack : AiBaseDecision
    {
        private global::welvalin.welvalin.game.ShieldHitBossMeleeComponent hitBossComponent;
        private int partBossDestroyedId;

        public AiDecisionBossMeleeLogicAfterSecondaryAttack()
        {
        }

        public AiDecisionBossMeleeLogicAfterSecondaryAttack(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;

            // Scans every component and keeps the last ShieldHitBossMeleeComponent found. The scan
            // runs only while no reference is cached.
            if (hitBossComponent == null)
                for (var i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is global::welvalin.welvalin.game.ShieldHitBossMeleeComponent shieldHit)
                        hitBossComponent = shieldHit;

            // Called on every entry, before the transition is chosen.
            hitBossComponent.OnRestoreAfterDestroyedPart();

            // Part 1 gives Action1 and part 2 gives Action2; part 0 or any other id leaves
            // Default.
            switch (partBossDestroyedId)
            {
                case 1:
                    selectedTransition = SelectedTransition.Action1;
                    break;
                case 2:
                    selectedTransition = SelectedTransition.Action2;
                    break;
            }
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;

            base.OnExitState();
        }

        public override void OnDestroy()
        {
            hitBossComponent = null;

            EG_MessagesController<EG_MessagePartBossDestroyed>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);

            base.OnDestroy();
        }

        public override void Check()
        {
        }

        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId)
                return;

            partBossDestroyedId = message.PartId;
        }
    }
}
