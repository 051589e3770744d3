/*
 * Drives an AI character's Animator through three hashed parameters: movement, movement multiplier
 * and rotation. InitAnimations must run before any setter, since it computes the hashes. Pausing,
 * stopping and resetting all zero the movement value. A reset also restores the multiplier to 1
 * and the rotation to 0.
 */
using welvalin.welvalin.parsedata;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class CharacterAnimationsAI : CharacterAnimationsBase
    {
        private int movementMultiplierHash;
        private int movementsHash;
        private int rotationLeftRightHash;

        /// <summary>
        /// Parameter hashes are computed once here; setters called before this use hash 0.
        /// </summary>
        public override void InitAnimations(string controllername, List<ControllersAnimationParseJsonData> animations)
        {
            base.InitAnimations(controllername, animations);
            this.movementMultiplierHash = Animator.StringToHash("MovementMultiplier");
            this.movementsHash = Animator.StringToHash("Movement");
            this.rotationLeftRightHash = Animator.StringToHash("Rotation");
        }

        public override void IGamePaused(bool ispaused)
        {
            base.IGamePaused(ispaused);
            if (ispaused)
            {
                this.StopMovements();
            }
        }

        /// <summary>
        /// Damped update with a 0.1 s damp time, so the value eases toward valueXY over several
        /// frames.
        /// </summary>
        public override void SetMovement(float valueXY)
        {
            this.animator.SetFloat(this.movementsHash, valueXY, 0.1f, Time.deltaTime);
        }

        public override void SetMovementMultiplier(float multiplier)
        {
            this.animator.SetFloat(this.movementMultiplierHash, multiplier);
        }

        public override void StopMovements()
        {
            // Undamped, so movement drops to 0 at once.
            this.animator.SetFloat(this.movementsHash, 0);
        }

        public void SetRotationValue(int value)
        {
            this.animator.SetInteger(this.rotationLeftRightHash, value);
        }

        /// <summary>
        /// Null check lets this run before an Animator is assigned.
        /// </summary>
        public void ResetRotation()
        {
            if (this.animator != null)
            {
                this.animator.SetInteger(this.rotationLeftRightHash, 0);
            }
        }

        public override void ResetAllAnimationParameters()
        {
            base.ResetAllAnimationParameters();
            if (this.animator != null)
            {
                this.StopMovements();
                this.SetMovementMultiplier(1);
                this.ResetRotation();
            }
        }
    }
}
