namespace welvalin.welvalin.game {

  using System;
  using System.Collections.Generic;

  using UnityEngine;

  using global::welvalin.welvalin.core;
  using global::welvalin.welvalin.parsedata;
  using global::welvalin.welvalin.util;

  using DG.Tweening;
  using Debug = UnityEngine.Debug;

  /// <summary>
  /// Base for the per-entity animation component. Animation states are keyed by their animator
  /// variable name, and each state carries a playing flag that is set when an animation starts and
  /// cleared only by the finish timer.
  /// </summary>
  [Serializable]
  public abstract class   CharacterAnimationsBase : BaseComponent {

    /// <summary>
    /// Keyed by VariableName. InitAnimations calls Add on this map, so two entries with the same
    /// VariableName throw.
    /// </summary>
    protected   Dictionary<string,AnimationsParseJsonData> animationStates = new Dictionary<string,AnimationsParseJsonData>();
    protected   bool                      animIsBlocking;
    protected   Animator                  animator;
    protected   Action                    onPlayAnimationFinished;
    /// <summary>
    /// Id of the finish timer that was started last. Only this one timer is stopped on destroy or
    /// on StopAllAnimationsParameters, so a timer started earlier can still fire.
    /// </summary>
    protected   uint                      timerId;
    protected   Transform                 thisTr;
    public      Action<int>               onAnimationEnded;

    public Animator GetAnimator {
      get {
        return   animator;
      }
    }

    public bool IsEnabled {
      get {
        // Throws if Init has not been called yet or if IDestroy has already cleared the animator.
        return   animator.isActiveAndEnabled;
      }
    }

    public bool   AnimIsBlocking { get { return animIsBlocking; } set { animIsBlocking = value; } }

#region OVERRIDES ============================================================================
    public override void IReset() {
      ResetAllAnimationParameters();
      base.IReset();
    }

    public override void IResetForPool() {
      ResetAllAnimationParameters();
      base.IResetForPool();
    }

    public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components,params object[] args)     {
      entityId   = data.GetUniqueId;
      thisTr   = transform;
    }

    public void Init(Animator animator) {
      this.animator = animator;
    }

    public override void IDestroy() {
      // The core singleton may already be gone during shutdown. Stopping the timer here keeps its
      // callback from reaching a destroyed component.
      if (EG_Singleton<EG_Core>.GetInstance() != null)
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
      animator = null;
    }

#endregion OVERRIDES =========================================================================

#region UTILITIES ============================================================================
      /// <summary>
      /// InitAnimations is the init function to save all Animations
      /// with its Hashs and statesName
      /// </summary>
      /// <param name="controllerName">name of the animation controller to be used, each entity has a particular one asigned</param>
      /// <param name="animations">parsed animation controllers</param>
      public virtual void InitAnimations(string controllerName, List<ControllersAnimationParseJsonData> animations)
        {
            // The animator stays disabled after loading. A caller must call EnableAnimation(true)
            // before any animation will play.
            animator.enabled = false;
            animationStates.Clear();

            for (int i = 0; i < animations.Count; i++)
            {
                if (animations[i].Name.Equals(controllerName))
                {
                    // Only the first animation list belongs to the main animator. Boss subclasses
                    // read the lists after index 0 for their secondary animators.
                    for (int j = 0; j < animations[i].AnimationList[0].Animations.Count; j++)
                    {
                        AnimationsParseJsonData parseData = new AnimationsParseJsonData();
                        parseData.AnimationName = animations[i].AnimationList[0].Animations[j].AnimationName;
                        parseData.ClipName = animations[i].AnimationList[0].Animations[j].ClipName;
                        parseData.OffsetAnimation = animations[i].AnimationList[0].Animations[j].OffsetAnimation;
                        parseData.VariableName = animations[i].AnimationList[0].Animations[j].VariableName;
                        parseData.IsLoop = animations[i].AnimationList[0].Animations[j].IsLoop;
                        // The hash is taken from VariableName, not AnimationName, so the animator
                        // parameter has to carry that exact name.
                        parseData.Hash = Animator.StringToHash(animations[i].AnimationList[0].Animations[j].VariableName);
                        // This is a virtual call. In the boss subclasses it runs before their
                        // secondary animators are collected, so those animators are not yet
                        // available to it.
                        parseData.AnimationLength = GetAnimationClipLength(animations[i].AnimationList[0].Animations[j].ClipName);

                        animationStates.Add(animations[i].AnimationList[0].Animations[j].VariableName, parseData);
                    }
                }
            }
        }
      /// <summary>
      /// EnableAnimation is the function to enable or disable the animation for playing 
      /// the _value is false will deactivate the animation and true will activate it
      /// </summary>
      /// <param name="_value">state of animation</param>
      public virtual void EnableAnimation(bool _value)
      {
        animator.enabled = _value;

    }

    public virtual void StopAnimations() {
        animator.StopPlayback();
    }

    public virtual void ResetAllAnimationParameters() {

    }

      /// <summary>
      /// GetAnimationClipLength is the function to get a particular animation length
      /// </summary>
      /// <param name="name">clip name to get</param>
      /// <returns>Animation Lenght</returns>
      protected virtual float GetAnimationClipLength(string name)
      {
        for (int j = 0; j < animator.runtimeAnimatorController.animationClips.Length; j++)
        {
          AnimationClip clip = animator.runtimeAnimatorController.animationClips[j];

          if (clip.name.Equals(name))
            return clip.length;
        }

        // Returns 0 when no clip has that name. A one-shot animation would then get a finish timer
        // of zero minus its offset.
        return 0.0f;
      }

      /// <summary>
      /// GetAnimationIsPlaying is the function to get a particular animation true or false
      /// </summary>
      /// <param name="hashId">animation hash to get</param>
      /// <returns>Animation is playing</returns>
      public bool GetAnimationIsPlaying(int hashId)
      {
        // Linear search by hash. Two variable names with the same hash resolve to whichever entry
        // the enumeration reaches first.
        foreach (var keyValuePair in animationStates)
        {
          if (keyValuePair.Value.Hash == hashId)
            return keyValuePair.Value.AnimationIsPlaying;
        }

        return false;
      }

      /// <summary>
      /// GetAnimationIsPlaying is the function to get a particular animation true or false
      /// </summary>
      /// <param name="name">animation variable name to get</param>
      /// <returns>Animation is playing</returns>
      public virtual bool GetAnimationIsPlaying(string name)
      {
        // Throws KeyNotFoundException when the name is unknown, unlike the hash overload, which
        // returns false.
        return animationStates[name].AnimationIsPlaying;
      }

      /// <summary>
      /// SetAnimationIsPlaying is the function to set a particular animation as playing
      /// </summary>
      /// <param name="anim"></param>

      public void SetAnimationIsPlaying(AnimationsParseJsonData anim, bool state)
            {
                 anim.AnimationIsPlaying = state;
            }

      /// <summary>
      /// SetAnimationIsPlaying is the function to set a particular animation as playing
      /// </summary>
      /// <param name="name"></param>
      public void SetAnimationIsPlaying(string name, bool state)
      {
        foreach (var keyValuePair in animationStates)
        {
          if (keyValuePair.Value.VariableName.Equals(name))
          {
            keyValuePair.Value.AnimationIsPlaying = state;
            return;
          }
        }
      }


    public virtual void SetAnimationIsPlaying(int hashId, bool state)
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

    /// <summary>
    /// StopAllAnimationsParameters is the function to reset all animation parameters to false
    /// </summary>
    public virtual void StopAllAnimationsParameters() {
        SetMovement(0f);
        SetMovements(0f,0f);
        SetMovementMultiplier(1f);

        foreach( var keyValuePair in animationStates)
    {
      keyValuePair.Value.AnimationIsPlaying = false;
      // Only bool parameters are cleared. Triggers, ints and floats keep their values, apart from
      // the movement values reset above.
      if (animator.GetBool(keyValuePair.Value.Hash))
        animator.SetBool(keyValuePair.Value.Hash, false);
    }

        onPlayAnimationFinished = null;
        // Stops the pending finish timer, so neither onAnimationEnded nor the finish callback
        // fires; the playing flags were cleared above.
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        timerId         = 0;
    }

      /// <summary>
      /// GetAnimationLength is the function to get a particular animation length
      /// </summary>
      /// <param name="name">animation variable name to get</param>
      /// <returns>Animation Length</returns>
      public float GetAnimationLength(string name)
      {
        return animationStates[name].AnimationLength;
      }

      /// <summary>
      /// GetAnimationByName is the function to get a particular animation
      /// </summary>
      /// <param name="name">animation variable name to get</param>
      /// <returns>Animation Data</returns>
      public AnimationsParseJsonData GetAnimationByName(string name)
    {
        return animationStates[name];
    }

      /// <summary>
      /// GetAnimationById is the function to get a particular animation
      /// </summary>
      /// <param name="id">animation hash to get</param>
      /// <returns>Animation Data</returns>
      public AnimationsParseJsonData GetAnimationById(int id)
    {
        // Returns null when no entry has this hash. Callers have to check before reading Hash.
        AnimationsParseJsonData anim = null;
        foreach (var keyValuePair in animationStates)
        {
            if (keyValuePair.Value.Hash == id)
            {
                anim = keyValuePair.Value;
                break;
            }
        }
          
        return anim;
    }

    public virtual AnimationsParseJsonData GetAnimationByVariableName(string nameVar)
    {
        AnimationsParseJsonData anim = null;
        foreach (var keyValuePair in animationStates)
        {
            if (keyValuePair.Value.VariableName.Equals(nameVar))
            {
                anim = keyValuePair.Value;
                break;
            }
        }
        return anim;
    }

      /// <summary>
      /// GetAnimationHash is the function to get a particular animation hash
      /// </summary>
      /// <param name="name">animation variable name to get</param>
      /// <returns>Animation Hash</returns>
      public int GetAnimationHash(string name)
      {
        return animationStates[name].Hash;
      }

    public virtual void SetMovement(float valueXY) {
        
    }

    public virtual void SetMovements(float valueX, float valueY) {

    }

    public virtual void SetMovementMultiplier(float multiplier) {

    }

    public virtual void StopMovements() {
    }
#endregion UTILITIES =========================================================================


#region PLAY ANIMATIONS ======================================================================
      public virtual void SetInteger(int hash, int paramId)
        {
            //Sets the given animation parameter on the animator
            animator.SetInteger(hash, paramId);
        }

    public virtual void SetFloat(int hash, float paramId)
        {
            //Sets the given animation parameter on the animator
            animator.SetFloat(hash, paramId);
        }

      public virtual void SetBool(int hash, bool paramId)
        {
            //Sets the given animation parameter on the animator
            animator.SetBool(hash, paramId);
        }

        public virtual void SetBool(string variableName, bool paramId)
        {
            //Sets the given animation parameter on the animator
            animator.SetBool(variableName, paramId);
        }

      public virtual void SetTrigger(int hash)
        {
            //Sets the given animation parameter on the animator
            animator.SetTrigger(hash);
        }

      public virtual void SetTrigger(string variableName)
      {
        //Sets the given animation parameter on the animator
        animator.SetTrigger(variableName);
      }

    public virtual void ResetTrigger(string variableName)
    {
        animator.ResetTrigger(variableName);
    }
      /// <summary>
      /// PlayAnimation is the function to play a particular Animation state
      /// The state of animation have to be set previously with the InitAnimations
      /// the finished callback is cleared and called after the animation has ended
      /// </summary>
      /// <param name="animationName">Animation to be played</param>
      public void PlayAnimation(string animationName)
        {
            // Any callback left over from an earlier play is dropped and never invoked.
            onPlayAnimationFinished     = null;

            int hash = -1;
            // An unknown name throws KeyNotFoundException here, and the catch turns that into a
            // silent no-op. OnAnimationPlayingEnded runs but has nothing to call, because the
            // callback was just cleared.
            try {
                hash = animationStates[animationName].Hash;
                SetAnimationIsPlaying(animationStates[animationName], true);
                animator.SetTrigger(hash);

                // Looping animations get no finish timer, so their playing flag stays true until
                // something resets it.
                if (animationStates[animationName].IsLoop)
                    return;

                SetCallbackAnimation(animationStates[animationName]);
            } catch {
                OnAnimationPlayingEnded();
            }

        }

      public void PlayAnimation(AnimationsParseJsonData animation)
        {
            onPlayAnimationFinished = null;
            SetAnimationIsPlaying(animation, true);
            animator.SetTrigger(animation.Hash);

            if (animation.IsLoop)
                return;

            SetCallbackAnimation(animation);
        }

      public void PlayAnimation(AnimationsParseJsonData animation, Action onPlayAnimationFinished)
        {
            // Replaces any pending callback. The callback that was replaced never runs.
            this.onPlayAnimationFinished = onPlayAnimationFinished;
            SetAnimationIsPlaying(animation, true);
            animator.SetTrigger(animation.Hash);

            if (animation.IsLoop)
                return;

            SetCallbackAnimation(animation);
        }

      public void PlayAnimation(bool paramId, AnimationsParseJsonData animation, Action onPlayAnimationFinished = null)
        {
            this.onPlayAnimationFinished = onPlayAnimationFinished;
            SetAnimationIsPlaying(animation, true);
            // Sets a bool parameter instead of a trigger. The timer still treats the animation as
            // a one-shot that ends after its clip length, whatever paramId was passed.
            animator.SetBool(animation.Hash, paramId);

            if (animation.IsLoop)
                return;

            SetCallbackAnimation(animation);
        }

      public void PlayAnimation(int paramId, AnimationsParseJsonData animation, Action onPlayAnimationFinished = null)
        {
            this.onPlayAnimationFinished = onPlayAnimationFinished;
            SetAnimationIsPlaying(animation, true);
            animator.SetInteger(animation.Hash, paramId);

            if (animation.IsLoop)
                return;

            SetCallbackAnimation(animation);
        }

      public void PlayAnimation(float paramId, AnimationsParseJsonData animation, Action onPlayAnimationFinished = null)
        {
            this.onPlayAnimationFinished = onPlayAnimationFinished;
            SetAnimationIsPlaying(animation, true);
            animator.SetFloat(animation.Hash, paramId);

            if (animation.IsLoop)
                return;

            SetCallbackAnimation(animation);
        }

      //============================================================
      //CALLBACKS ON ANIMATION PLAYING TIMER
      //============================================================
      private void OnAnimationPlayingEnded()
        {
            if (onPlayAnimationFinished != null)
            {
                onPlayAnimationFinished();
                onPlayAnimationFinished = null;
            }

        }

      private void SetCallbackAnimation(AnimationsParseJsonData anim)
        {
            // The delay is clip length minus offset, so a positive offset ends the animation
            // early. For example, length 1.2 and offset 0.2 finish after 1.0 seconds. timerId is
            // overwritten without stopping the previous timer, which still ends its own animation.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(anim.AnimationLength - anim.OffsetAnimation, this,
            (cacheAction) => {
                (cacheAction.Context as CharacterAnimationsBase).OnAnimationEndedCallback(anim.Hash, cacheAction.GetTimerID());
            });
        }

      private void OnAnimationEndedCallback(int hash, uint endedTimerId)
        {
            // The playing flag is cleared before the listeners run, so a listener that restarts
            // the same animation sees it as not playing.
            SetAnimationIsPlaying(hash, false);

            if (onAnimationEnded != null)
                onAnimationEnded(hash);

            // Only the timer of the last play runs the finish callback, which belongs to that play.
            if (endedTimerId == timerId && onPlayAnimationFinished != null)
            {
                // Cleared before the call, so a callback that starts a new play keeps that play's
                // own callback.
                Action onFinished = onPlayAnimationFinished;
                onPlayAnimationFinished = null;
                onFinished();
            }
        }

#endregion PLAY ANIMATIONS ===================================================================

  }
}
