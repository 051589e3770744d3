/*
 * Turns the final boss in place toward a named scene object as an AI state action. On entering the
 * state it finds the object once by name, caches the movement and final-boss animation components,
 * and stops movement. Each Execute, while the entity is alive and not paused, rotates the visuals'
 * rotation pivot toward the point and sets the animation rotation value from the side the point is
 * on. Leaving the state resets the animation parameters.
 */
using System.Collections.Generic;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionRotateToPointFinalBoss : AiBaseAction
    {
        private MovementBaseComponent movementBase;
        private CharacterAnimationsFinalBoss animationsAi;
        private Transform positionPointTr;

        /// <summary>
        /// Turn speed passed to movement on each Execute.
        /// </summary>
        private float rotateSpeed = 3f;

        private readonly string pointName = string.Empty;

        public AiActionRotateToPointFinalBoss() {}

        public AiActionRotateToPointFinalBoss(List<string> parameters) : base(parameters)
        {
            // The scene object to face is named by the "PointName" parameter; a missing key throws
            // while constructing.
            pointName = this.parameters["PointName"].ToString();
        }

        public override void Execute()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            Rotate();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (positionPointTr == null)
            {
                // When no active object carries this name, Find returns null and the transform
                // read throws; a found transform is reused on later entries.
                positionPointTr = GameObject.Find(pointName).transform;
            }
            if (this.movementBase == null)
            {
                for (int a = 0; a < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; a++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is MovementBaseComponent)
                    {
                        this.movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as MovementBaseComponent;
                    }
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is CharacterAnimationsFinalBoss)
                    {
                        animationsAi = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as CharacterAnimationsFinalBoss;
                    }
                }
            }
            // Stopping movement leaves only the rotation below.
            this.movementBase.IStop();
        }

        public override void OnExitState()
        {
            if (animationsAi != null)
            {
                animationsAi.ResetAllAnimationParameters();
            }
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            this.movementBase = null;
            this.animationsAi = null;
            base.OnDestroy();
        }

        private void Rotate()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead || aiState.EntityBehaviour.GetEntity.GetIsPaused)
            {
                return;
            }
            Vector3 ttTr = positionPointTr.position;
            // The rotation is applied to the visuals' rotation pivot, while the side test below
            // uses the entity's own transform.
            movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, ttTr, this.rotateSpeed);
            // In the entity's local space, positive x means the point is on its right and negative
            // x on its left.
            Vector3 relativePos = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(ttTr);

            // A band of ±0.15 units maps to 0: local x 0.3 gives 1, -0.3 gives -1, and 0.05 gives
            // 0.
            if (relativePos.x > 0.15f) {
                animationsAi.SetRotationValue(1);
            } else {
                if (relativePos.x < -0.15f) {
                    animationsAi.SetRotationValue(-1);
                } else {
                    animationsAi.SetRotationValue(0);
                }
            }
        }
    }
}
