/*
 * Drives a boss that has a main Animator plus secondary Animators among its child objects, the
 * first of which is addressed as the weapon animator. InitAnimations builds the base table from
 * the first animation list, then a secondary table from the rest, matching child Animators by
 * PivotAnimatorName. Lookups and playing-flag updates search the secondary table first and the
 * base one second. PlayAnimationWeapon triggers secondary animator 0 and shares timerId with the
 * base plays, so only the newest timed play can run the finish callback.
 */
namespace welvalin.welvalin.game
{

    using System;
    using System.Collections.Generic;

    using UnityEngine;

    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.parsedata;
    using global::welvalin.welvalin.util;

    using DG.Tweening;
    using Debug = UnityEngine.Debug;

    [Serializable]
    public class CharacterAnimationsFinalBoss : CharacterAnimationsBase 
    {
        /// <summary>
        /// Order follows InitAnimations matching; index 0 is what IReset and PlayAnimationWeapon
        /// use, so at least one must be found.
        /// </summary>
        private   List<Animator>                    secondaryAnimators = new List<Animator>();
        private   Dictionary<string,AnimationsParseJsonData>  secondaryAnimationStates = new Dictionary<string,AnimationsParseJsonData>();

        /// <summary>
        /// Parameter hashes, 0 until InitAnimations caches them.
        /// </summary>
        private int movementMultiplierHash;
        private int movementsHash;
        private int     rotationLeftRightHash;

    #region OVERRIDES ============================================================================
    public override void InitAnimations(string controllername, List<ControllersAnimationParseJsonData> animations) {
        // On a first call secondaryAnimators is still empty, so the base entries' clip lengths
        // come from the main animator through the override's fallback.
        base.InitAnimations(controllername, animations);
        movementMultiplierHash      = Animator.StringToHash("MovementMultiplier");
        movementsHash               = Animator.StringToHash("Movement");
        rotationLeftRightHash       = Animator.StringToHash("Rotation");

        // Includes the object on thisTr itself; inactive children are skipped.
        Animator [] EntityChildAnimator = thisTr.GetComponentsInChildren<Animator>();

        for (int i=0;i<animations.Count;i++) {
            if (animations[i].Name.Equals(controllername)) {
                for (int j = 0; j < animations[i].AnimationList.Count; j++) {
                    // List 0 is the main animator's and was handled by the base call.
                    if (j != 0) {
                        for (int k = 0; k < EntityChildAnimator.Length; k++) {
                            // Every matching child Animator is added, so duplicates or none are
                            // possible.
                            if (EntityChildAnimator[k].name.Equals(animations[i].AnimationList[j].PivotAnimatorName))
                                secondaryAnimators.Add(EntityChildAnimator[k]);}

                        // The list's animator is added before its clips are measured, so their
                        // lengths can be found on it.
                        for (int k = 0; k < animations[i].AnimationList[j].Animations.Count; k++) {
                            AnimationsParseJsonData parseData   = new AnimationsParseJsonData();

                            parseData.AnimationName             = animations[i].AnimationList[j].Animations[k].AnimationName;
                            parseData.ClipName                  = animations[i].AnimationList[j].Animations[k].ClipName;
                            parseData.OffsetAnimation           = animations[i].AnimationList[j].Animations[k].OffsetAnimation;
                            parseData.VariableName              = animations[i].AnimationList[j].Animations[k].VariableName;
                            parseData.IsLoop                    = animations[i].AnimationList[j].Animations[k].IsLoop;
                            parseData.Hash                      = Animator.StringToHash(animations[i].AnimationList[j].Animations[k].VariableName);
                            parseData.AnimationLength           = GetAnimationClipLength(animations[i].AnimationList[j].Animations[k].ClipName);

                            // Throws ArgumentException if a VariableName repeats across the
                            // secondary lists.
                            secondaryAnimationStates.Add(animations[i].AnimationList[j].Animations[k].VariableName, parseData);
                        }
                    }
                }
            }
        }
    }

    public override void IGamePaused(bool ispaused) {
      base.IGamePaused(ispaused);

      // Pausing sets Movement to 0 at once, without damping.
      if (ispaused)
        StopMovements();
    }

    public override void IReset() {
      // Dispatches to this class's ResetAllAnimationParameters first.
      base.IReset();
      // A restart name found in neither table yields null and the Hash access throws.
      AnimationsParseJsonData anim = GetAnimationByVariableName(Constants.NakedStrings.AnimationRestart);
      animator.SetTrigger(anim.Hash);

      AnimationsParseJsonData anim1 = GetAnimationByVariableName(Constants.NakedStrings.AnimationRestart1);
      // Needs at least one secondary animator.
      secondaryAnimators[0].SetTrigger(anim1.Hash);
    }

    /// <summary>
    /// Secondary entries win over base entries that share a name; null means neither table has it.
    /// </summary>
    public override AnimationsParseJsonData GetAnimationByVariableName(string nameVar) {
      AnimationsParseJsonData anim = null;

      foreach(var keyValuePair in secondaryAnimationStates) {
        if(keyValuePair.Value.VariableName.Equals(nameVar)) {
                    anim = keyValuePair.Value;
                    break;
                }
            }

            if(anim == null)
              return base.GetAnimationByVariableName(nameVar);

            return anim;
        }
        /// <summary>
        /// EnableAnimation is the function to enable or disable the animation for playing 
        /// the _value is false will deactivate the animation and true will activate it
        /// </summary>
        /// <param name="_value">state of animation</param>
        public override void EnableAnimation(bool _value) {
            base.EnableAnimation(_value);

            // Secondary animators follow the main animator's enabled state.
            for(int i = 0; i < secondaryAnimators.Count; i++) {
                secondaryAnimators[i].enabled   = _value;
            }
        }

        public override void StopAnimations() {
            base.StopAnimations();

            for(int i = 0; i < secondaryAnimators.Count; i++) {
                secondaryAnimators[i].StopPlayback();
            }
        }

        /// <summary>
        /// GetAnimationClipLength is the function to get a particular animation length
        /// </summary>
        /// <param name="name">clip name to get</param>
        /// <returns>Animation Lenght</returns>
        protected override float GetAnimationClipLength(string name) {
            float timeSeconds = 0.0f;

            // A later match across secondary controllers overwrites an earlier one.
            for(int i = 0; i < secondaryAnimators.Count; i++) {

                for(int j = 0; j < secondaryAnimators[i].runtimeAnimatorController.animationClips.Length; j++) {
                    AnimationClip clip = secondaryAnimators[i].runtimeAnimatorController.animationClips[j];

                    if(clip.name.Equals(name))
                        timeSeconds = clip.length;
                }
            }

            // A clip that is missing or has length 0 falls back to the main animator, which
            // returns 0 if the clip is missing there too.
            if(timeSeconds <= 0)
                return base.GetAnimationClipLength(name);

            return timeSeconds;
        }

        /// <summary>
        /// SetAnimationIsPlaying is the function to set a particular animation as playing
        /// </summary>
        /// <param name="hashId"></param>
        public override void SetAnimationIsPlaying(int hashId,bool state)
        {
            // Virtual, so the base timer callback also reaches this two-table search; only the
            // first matching entry changes.
            bool animationFound = false;
            foreach (var keyValuePair in secondaryAnimationStates)
            {
                if (keyValuePair.Value.Hash == hashId)
                {
                    keyValuePair.Value.AnimationIsPlaying = state;
                    animationFound = true;
                    break;
                }
            }

            if (animationFound == false)
            {
                foreach (var keyValuePair in animationStates)
                {
                    if (keyValuePair.Value.Hash == hashId)
                    {
                        keyValuePair.Value.AnimationIsPlaying = state;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// StopAllAnimationsParameters is the function to reset all animation parameters to false
        /// </summary>
        public override void StopAllAnimationsParameters()
    {
        // SetMovement is damped, so it only moves Movement partway toward 0.
        SetMovement(0f);
        SetMovements(0f,0f);
        SetMovementMultiplier(1f);

        SetRotationValue(0);

        // Every secondary bool is checked on every secondary animator, and only true ones are
        // reset.
        for(int j = 0; j < secondaryAnimators.Count; j++)
    {
      foreach(var secondaryKeyValuePair in secondaryAnimationStates)
      {
        secondaryKeyValuePair.Value.AnimationIsPlaying = false;
        if (secondaryAnimators[j].GetBool(secondaryKeyValuePair.Value.Hash))
        secondaryAnimators[j].SetBool(secondaryKeyValuePair.Value.Hash, false);
      }
    }

        // The base call then clears the main table, drops the finish callback and stops the timer
        // in timerId.
        base.StopAllAnimationsParameters();
    }
    #endregion OVERRIDES =========================================================================

    #region UTILITIES ============================================================================
        //SPECIFIC CHARACTER ANIMATION PARAMETERS ON THEIR ANIMATOR CONTROLLER
        public override void SetMovement(float valueXY) {
            animator.SetFloat(movementsHash, valueXY,  0.1f, Time.deltaTime);
        }

        /// <summary>
        /// Undamped, unlike SetMovement.
        /// </summary>
        public override void StopMovements() {
            animator.SetFloat(movementsHash, 0);
        }

        public override void SetMovementMultiplier(float multiplier) {
            animator.SetFloat(movementMultiplierHash, multiplier);
        }

        public void SetRotationValue(int value) {
            animator.SetInteger(rotationLeftRightHash, value);
        }

        public void ResetRotation()
        {
            if (animator != null) {
                animator.SetInteger(rotationLeftRightHash, 0);
            }
        }

        public override void ResetAllAnimationParameters() {
            base.ResetAllAnimationParameters();

            // Guarded because IDestroy sets animator to null.
            if (animator != null) {
                StopMovements();
                SetMovementMultiplier(1f);
                ResetRotation();
            }
        }

        public void PlayAnimationWeapon(AnimationsParseJsonData animation)
        {
            // Drops any earlier play's finish callback.
            onPlayAnimationFinished = null;
            SetAnimationIsPlaying(animation, true);
            secondaryAnimators[0].SetTrigger(animation.Hash);

            // A looping entry gets no timer, so its flag stays true until cleared elsewhere.
            if (animation.IsLoop)
                return;

            SetCallbackAnimation(animation);
        }

        private void SetCallbackAnimation(AnimationsParseJsonData anim)
        {
            // Fires after AnimationLength minus OffsetAnimation, e.g. 1.2 − 0.2 = 1.0 s;
            // overwriting the shared timerId leaves older timers ineligible for the finish
            // callback.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(anim.AnimationLength - anim.OffsetAnimation, this,
            (cacheAction) => {
                (cacheAction.Context as CharacterAnimationsFinalBoss).OnAnimationEndedCallback(anim.Hash, cacheAction.GetTimerID());
            });
        }

        private void OnAnimationEndedCallback(int hash, uint endedTimerId)
        {
            // Reaches the override above, clearing the flag in whichever table holds the hash.
            SetAnimationIsPlaying(hash, false);

            if (onAnimationEnded != null)
                onAnimationEnded(hash);

            // Older timers fail the id check, so only the newest play's callback runs.
            if (endedTimerId == timerId && onPlayAnimationFinished != null)
            {
                Action onFinished = onPlayAnimationFinished;
                onPlayAnimationFinished = null;
                onFinished();
            }
        }
        #endregion UTILITIES =========================================================================
    }
}
