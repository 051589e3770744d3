/*
 * Maps a character's two-axis movement onto its Animator's MovementX, MovementY and
 * MovementMultiplier parameters. It does this on top of the shared animation table and finish
 * timers of CharacterAnimationsBase.
 */
namespace welvalin.welvalin.game {

    using System;
    using System.Collections.Generic;

    using UnityEngine;

    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.parsedata;
    using global::welvalin.welvalin.util;

    using DG.Tweening;
    using Debug = UnityEngine.Debug;

    [Serializable]
    public class CharacterAnimationsCharacters : CharacterAnimationsBase
    {
        /// <summary>
        /// Parameter hashes, 0 until InitAnimations caches them after the base table is built.
        /// </summary>
        private int movementMultiplier;
        private int movementX;
        private int movementY;

        #region OVERRIDES ============================================================================
        public override void InitAnimations(string controllername, List<ControllersAnimationParseJsonData> animations)
        {
            base.InitAnimations(controllername,animations);
            movementMultiplier  = Animator.StringToHash("MovementMultiplier");
            movementX           = Animator.StringToHash("MovementX");
            movementY           = Animator.StringToHash("MovementY");
        }

        public override void IGamePaused(bool ispaused) {
            base.IGamePaused(ispaused);

            // Pausing zeroes both axes at once; resuming restores nothing.
            if (ispaused)
                StopMovements();           
        } 

        #endregion OVERRIDES =========================================================================

        #region UTILITIES ============================================================================

        public override void SetMovements(float valueX, float valueY) {
            // Each axis is damped with a 0.1 s time constant, so one call moves it only part of
            // the way toward its target.
            animator.SetFloat(movementX, valueX,  0.1f, Time.deltaTime);
            animator.SetFloat(movementY, valueY,  0.1f, Time.deltaTime);
        }

        public override void StopMovements() {
            animator.SetFloat(movementX, 0);
            animator.SetFloat(movementY, 0);
        }

        public override void SetMovementMultiplier(float multiplier) {
            animator.SetFloat(movementMultiplier, multiplier);

        }

        public override void ResetAllAnimationParameters() {
            base.ResetAllAnimationParameters();

            // Guarded against a null animator after IDestroy. The multiplier is set to 0 here,
            // whereas StopAllAnimationsParameters sets it to 1.
            if (animator != null)
            {
                StopMovements();
                SetMovementMultiplier(0f);
            }
        }
        #endregion UTILITIES =========================================================================
    }
}
