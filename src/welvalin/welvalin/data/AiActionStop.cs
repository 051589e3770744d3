/*
 * Stops the entity for as long as this AI state is active. On entry it caches the first
 * MovementBaseComponent, found only on the first entry, and calls IStop. Execute does nothing, so
 * the entity stays stopped until the state changes.
 */
using welvalin.welvalin.game;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionStop : AiBaseAction
    {
        private MovementBaseComponent movementBase = null;

        public AiActionStop() : base() { }

        public AiActionStop(List<string> parameters) : base(parameters) { }

        public override void Execute()
        {

        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (movementBase ==null)
            {
                for(int i=0;i< aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
                {
                    if(aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementBaseComponent;
                        // The break keeps the first movement component found.
                        break;
                    }
                }
            }
            movementBase.IStop();
        }

        public override void OnDestroy()
        {
            movementBase = null;
            base.OnDestroy();
        }

    }
}
