/*
 * Drives a boss that has a main Animator plus secondary Animators found among its child objects,
 * and keeps a second table of animation entries for them beside the base table. InitAnimations
 * fills the base table from the first animation list. It then matches each later list to a child
 * Animator by PivotAnimatorName and registers that list's entries, measuring clip lengths on the
 * secondary animators before the main one. Lookups and playing-flag updates search the secondary
 * table first and fall back to the base table. PlayAnimationLeft and PlayAnimationRight trigger
 * secondary animators 0 and 1 and share the base timerId, so only the newest timed play can run
 * the finish callback.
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
    public class CharacterAnimationsBoss3 : CharacterAnimationsBase
    {
        /// <summary>
        /// Filled in the order that lists and child objects match during InitAnimations. IReset,
        /// PlayAnimationLeft and PlayAnimationRight address indexes 0 and 1, so at least two must
        /// be found.
        /// </summary>
        private   List<Animator>                    secondaryAnimators = new List<Animator>();
        /// <summary>
        /// Keyed by VariableName like the base table, and holds the entries of every animation list
        /// after the first.
        /// </summary>
        private Dictionary<string, AnimationsParseJsonData> secondaryAnimationStates = new Dictionary<string, AnimationsParseJsonData>();

        /// <summary>
        /// Parameter hashes cached in InitAnimations; they stay 0 until it runs.
        /// </summary>
        private int movementMultiplierHash;
        private int movementsHash;
        private int     rotationLeftRightHash;

        #region OVERRIDES ============================================================================
        public override void InitAnimations(string controllername, List<ControllersAnimationParseJsonData> animations)
        {
            // This runs first, while secondaryAnimators is still empty on a first call, so the
            // base entries get their clip lengths from the override below falling back to the main
            // animator.
            base.InitAnimations(controllername, animations);
            movementMultiplierHash = Animator.StringToHash("MovementMultiplier");
            movementsHash = Animator.StringToHash("Movement");
            rotationLeftRightHash = Animator.StringToHash("Rotation");

            // Covers the object on thisTr itself and its descendants; GetComponentsInChildren
            // without an argument skips inactive objects.
            Animator[] EntityChildAnimator = thisTr.GetComponentsInChildren<Animator>();

            for (int i=0;i<animations.Count;i++)
            {
                if (animations[i].Name.Equals(controllername))
                {
                    for (int j = 0; j < animations[i].AnimationList.Count; j++)
                    {
                        // List 0 belongs to the main animator and was already handled by the base
                        // call.
                        if (j != 0)
                        {
                            // Every child Animator whose object name equals PivotAnimatorName is
                            // added, so two matches add two entries and no match adds none.
                            for (int k = 0; k < EntityChildAnimator.Length; k++)
                            {
                                if (EntityChildAnimator[k].name.Equals(animations[i].AnimationList[j].PivotAnimatorName))
                                    secondaryAnimators.Add(EntityChildAnimator[k]);
                            }

                            // This list's animator is added before its clips are measured, so
                            // GetAnimationClipLength can find them on it.
                            for (int k = 0; k < animations[i].AnimationList[j].Animations.Count; k++)
                            {
                                AnimationsParseJsonData parseData = new AnimationsParseJsonData();
                                parseData.AnimationName = animations[i].AnimationList[j].Animations[k].AnimationName;
                                parseData.ClipName = animations[i].AnimationList[j].Animations[k].ClipName;
                                parseData.OffsetAnimation = animations[i].AnimationList[j].Animations[k].OffsetAnimation;
                                parseData.VariableName = animations[i].AnimationList[j].Animations[k].VariableName;
                                parseData.IsLoop = animations[i].AnimationList[j].Animations[k].IsLoop;
                                parseData.Hash = Animator.StringToHash(animations[i].AnimationList[j].Animations[k].VariableName);
                                parseData.AnimationLength = GetAnimationClipLength(animations[i].AnimationList[j].Animations[k].ClipName);

                                // Dictionary.Add throws ArgumentException if a VariableName
                                // repeats across the secondary lists.
                                secondaryAnimationStates.Add(animations[i].AnimationList[j].Animations[k].VariableName, parseData);
                            }
                        }
                    }
                }
            }
        }

        public override void IGamePaused(bool ispaused) {
            base.IGamePaused(ispaused);

            // Only pausing is handled: Movement drops to 0 at once, without damping, and resuming
            // leaves it there until the next SetMovement.
            if (ispaused)
                animator.SetFloat(movementsHash, 0);            
        }

        public override void IReset() {
            // Dispatches to this class's ResetAllAnimationParameters before the restart triggers
            // below are set.
            base.IReset();
            // A restart name found in neither table yields null, and the Hash access below then
            // throws NullReferenceException.
            AnimationsParseJsonData anim = GetAnimationByVariableName(Constants.NakedStrings.AnimationRestart);
            AnimationsParseJsonData anim1 = GetAnimationByVariableName(Constants.NakedStrings.AnimationRestart1);
            AnimationsParseJsonData anim2 = GetAnimationByVariableName(Constants.NakedStrings.AnimationRestart2);

            animator.SetTrigger(anim.Hash);
            secondaryAnimators[0].SetTrigger(anim1.Hash);
            secondaryAnimators[1].SetTrigger(anim2.Hash);
        }

        /// <summary>
        /// A name present in both tables resolves to the secondary entry; null comes back only when
        /// neither table has it.
        /// </summary>
        public override AnimationsParseJsonData GetAnimationByVariableName(string nameVar)
        {
            AnimationsParseJsonData anim = null;
            foreach (var keyValuePair in secondaryAnimationStates)
            {
                if (keyValuePair.Value.VariableName.Equals(nameVar))
                {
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
        public override void EnableAnimation(bool _value)
        {
            base.EnableAnimation(_value);

            // Each secondary animator takes the same enabled state as the main one.
            for (int i = 0; i < secondaryAnimators.Count; i++) {
               
                secondaryAnimators[i].enabled = _value;

                
            }
        }

        public override void StopAnimations() {
            base.StopAnimations();

            for (int i = 0; i < secondaryAnimators.Count; i++) {
                secondaryAnimators[i].StopPlayback();
            }
                
            
        }

        /// <summary>
        /// GetAnimationClipLength is the function to get a particular animation length
        /// </summary>
        /// <param name="name">clip name to get</param>
        /// <returns>Animation Lenght</returns>
        protected override float GetAnimationClipLength(string name)
        {
            // Every secondary controller is scanned and a later match overwrites an earlier one,
            // so a clip named on animators 0 and 1 takes its length from animator 1.
            float timeSeconds = 0.0f;
            for (int i = 0; i < secondaryAnimators.Count; i++)
            {
                for (int j = 0; j < secondaryAnimators[i].runtimeAnimatorController.animationClips.Length; j++)
                {
                    AnimationClip clip = secondaryAnimators[i].runtimeAnimatorController.animationClips[j];

                    if (clip.name.Equals(name))
                        timeSeconds = clip.length;
                }
            }

            // A clip that is missing or has length 0 falls back to the main animator, whose lookup
            // returns 0 if it is missing there too.
            if (timeSeconds <= 0)
                return base.GetAnimationClipLength(name);

            return timeSeconds;
        }

        /// <summary>
        /// SetAnimationIsPlaying is the function to set a particular animation as playing
        /// </summary>
        /// <param name="hashId"></param>
        public override void SetAnimationIsPlaying(int hashId,bool state)
        {
            // Because this method is virtual, the base class's timer callback also lands here;
            // only the first entry with the hash changes, secondary table first.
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
    public override void StopAllAnimationsParameters() {
        // SetMovement is damped, so Movement only moves part of the way toward 0; SetMovements is
        // the base no-op for this class.
        SetMovement(0f);
        SetMovements(0f,0f);
        SetMovementMultiplier(1f);
        SetRotationValue(0);

        // Each secondary entry's bool is checked on every secondary animator, and only bools that
        // are currently true are set to false.
        for(int j = 0; j < secondaryAnimators.Count; j++) {
            foreach(var secondaryKeyValuePair in secondaryAnimationStates) {
                secondaryKeyValuePair.Value.AnimationIsPlaying = false;
                if(secondaryAnimators[j].GetBool(secondaryKeyValuePair.Value.Hash))
                    secondaryAnimators[j].SetBool(secondaryKeyValuePair.Value.Hash,false);
            }
        }

        // Runs last, clearing the main table and bools, dropping the finish callback and stopping
        // only the timer held in timerId.
        base.StopAllAnimationsParameters();
    }
    #endregion OVERRIDES =========================================================================

    #region UTILITIES ============================================================================
        //SPECIFIC CHARACTER ANIMATION PARAMETERS ON THEIR ANIMATOR CONTROLLER
        public override void SetMovement(float valueXY)
        {
            // Damped with a 0.1 s time constant, so one call only moves the value part of the way
            // toward the target.
            animator.SetFloat(movementsHash, valueXY,  0.1f, Time.deltaTime);
        }

        public override void SetMovementMultiplier(float multiplier)
        {
            animator.SetFloat(movementMultiplierHash, multiplier);
        }

        public void SetRotationValue(int value)
        {
            animator.SetInteger(rotationLeftRightHash, value);
        }

        public void ResetRotation()
        {
            // Guarded because IDestroy sets animator to null.
            if (animator != null)
            {
                animator.SetInteger(rotationLeftRightHash, 0);
            }
        }

        public override void ResetAllAnimationParameters() {
            base.ResetAllAnimationParameters();

            if (animator != null)
            {
                // Zeroed directly rather than through the damped SetMovement, so the reset takes
                // effect at once; the base version does nothing.
                animator.SetFloat(movementsHash, 0);
                SetMovementMultiplier(1f);
                ResetRotation();
            }
        }

        public void PlayAnimationLeft(AnimationsParseJsonData animation)
        {
            // Drops any finish callback from an earlier play, so this play and any older running
            // timers end without one.
            onPlayAnimationFinished = null;
            SetAnimationIsPlaying(animation, true);
            secondaryAnimators[0].SetTrigger(animation.Hash);

            // A looping entry gets no timer, so its playing flag stays true until
            // StopAllAnimationsParameters or an explicit SetAnimationIsPlaying clears it.
            if (animation.IsLoop)
                return;

            SetCallbackAnimation(animation);
        }

        public void PlayAnimationRight(AnimationsParseJsonData animation)
        {
            onPlayAnimationFinished = null;
            SetAnimationIsPlaying(animation, true);
            secondaryAnimators[1].SetTrigger(animation.Hash);

            if (animation.IsLoop)
                return;

            SetCallbackAnimation(animation);
        }

        private void SetCallbackAnimation(AnimationsParseJsonData anim)
        {
            // Delay is AnimationLength minus OffsetAnimation; with 2.0 and 0.5 the timer fires
            // after 1.5 s. Writing the shared timerId makes any earlier timer, from this class or
            // the base plays, ineligible for the finish callback.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(anim.AnimationLength - anim.OffsetAnimation, this,
            (cacheAction) => {
                (cacheAction.Context as CharacterAnimationsBoss3).OnAnimationEndedCallback(anim.Hash, cacheAction.GetTimerID());
            });
        }

        private void OnAnimationEndedCallback(int hash, uint endedTimerId)
        {
            // Reaches the override above, so the flag is cleared in whichever table holds the
            // hash.
            SetAnimationIsPlaying(hash, false);

            if (onAnimationEnded != null)
                onAnimationEnded(hash);

            // An older, superseded timer fails the id check and cannot run the newest play's
            // callback.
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
