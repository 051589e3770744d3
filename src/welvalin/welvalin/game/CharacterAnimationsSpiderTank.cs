/*
 * Animates a spider tank made of a main animator from the base class and two child animators, the
 * first driven by PlayAnimationLeft and the second by PlayAnimationRight. InitAnimations has to
 * run before anything else: it locates the child animators named in the config, in config order,
 * and records their states in a table keyed by parameter name. Lookups, play flags, enabling,
 * stopping and parameter resets combine that table and list with the base ones. Non-looping plays
 * arm a timer that clears the playing flag and fires the end callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static Constants;
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using welvalin.welvalin.parsedata;

namespace welvalin.welvalin.game
{
	[Serializable]
	public class CharacterAnimationsSpiderTank : CharacterAnimationsBase
	{
		private int movementMultiplierHash;
		private int movementsHash;

		/// <summary>
		/// Index order follows the config entries after the first; IReset needs two entries and the
		/// left and right play methods use indices 0 and 1.
		/// </summary>
		private List<Animator> secondaryAnimators = new List<Animator>();
		/// <summary>
		/// Each VariableName may appear once; a repeat makes Add throw during InitAnimations.
		/// </summary>
		private Dictionary<string, parsedata.AnimationsParseJsonData> secondaryAnimationStates = new Dictionary<string, parsedata.AnimationsParseJsonData>();

		public override void InitAnimations(string controllername, List<ControllersAnimationParseJsonData> animations)
		{
			base.InitAnimations(controllername, animations);

			movementMultiplierHash = Animator.StringToHash(NakedStrings.AnimationMovementMultiplier);
			movementsHash = Animator.StringToHash(NakedStrings.AnimationMovement);

			var allA = thisTr.GetComponentsInChildren<Animator>();
			for (var i = 0; i < animations.Count; i++)
			{
				if (animations[i].Name.Equals(controllername))
				{
					for (var j = 0; j < animations[i].AnimationList.Count; j++)
					{
						// Entry 0 of AnimationList is not handled here; each later entry names one
						// pivot animator and its animations.
						if (j == 0)
						{
							continue;
						}

						// Matches by GameObject name across all descendants; if no child matches,
						// no animator is added and the animators of later entries take lower
						// indices.
						for (var k = 0; k < allA.Length; k++)
						{
							if (allA[k].name.Equals(animations[i].AnimationList[j].PivotAnimatorName))
							{
								secondaryAnimators.Add(allA[k]);
							}
						}

						for (var k = 0; k < animations[i].AnimationList[j].Animations.Count; k++)
						{
							var animParse = new parsedata.AnimationsParseJsonData();
							animParse.AnimationName = animations[i].AnimationList[j].Animations[k].AnimationName;
							animParse.ClipName = animations[i].AnimationList[j].Animations[k].ClipName;
							animParse.OffsetAnimation = animations[i].AnimationList[j].Animations[k].OffsetAnimation;
							animParse.VariableName = animations[i].AnimationList[j].Animations[k].VariableName;
							animParse.IsLoop = animations[i].AnimationList[j].Animations[k].IsLoop;

							animParse.Hash = Animator.StringToHash(animations[i].AnimationList[j].Animations[k].VariableName);
							// Runs after this entry's animator was added, so the override below
							// can find the clip on it.
							animParse.AnimationLength = GetAnimationClipLength(animations[i].AnimationList[j].Animations[k].ClipName);
							secondaryAnimationStates.Add(animations[i].AnimationList[j].Animations[k].VariableName, animParse);
						}
					}
				}
			}
		}

		public override void IGamePaused(bool ispaused)
		{
			base.IGamePaused(ispaused);

			if (ispaused)
			{
				// el estado idle se basa en el valor de la variable movement, en el estado idle no actualiza el parametro
				// si se escala en la pausa no actualizaria a 0 de ahi el setmovent 0
				StopMovements();
			}
		}

		public override void IReset()
		{
			base.IReset();

			// Each restart entry is looked up separately and triggered on its own animator: the
			// first on the main animator, the second and third on secondary animators 0 and 1.
			var animDefaultPos = GetAnimationByVariableName(NakedStrings.AnimationRestart);
			var animDefaultArm1Pos = GetAnimationByVariableName(NakedStrings.AnimationRestart1);
			var animDefaultArm2Pos = GetAnimationByVariableName(NakedStrings.AnimationRestart2);

			// al parar la animacion de golpear en el estado idle tenemos common_attack=4 y hay que restetar esa posicion
			//automaticamente el animator pone a 0 en el evento, si al parar las animaciones deja seteado el common_attack en 4 no pasara al estado low_idle
			animator.SetTrigger(animDefaultPos.Hash);
			secondaryAnimators[0].SetTrigger(animDefaultArm1Pos.Hash);
			secondaryAnimators[1].SetTrigger(animDefaultArm2Pos.Hash);
		}

		/// <summary>
		/// A secondary state wins over a base state with the same variable name; base data is used
		/// only when no secondary state matches.
		/// </summary>
		public override AnimationsParseJsonData GetAnimationByVariableName(string nameVar)
		{
			AnimationsParseJsonData result = null;
			foreach (var stateKey in secondaryAnimationStates.Keys)
			{
				if (secondaryAnimationStates[stateKey].VariableName.Equals(nameVar))
				{
					result = secondaryAnimationStates[stateKey];
					break;
				}
			}

			if (result == null)
			{
				return base.GetAnimationByVariableName(nameVar);
			}

			return result;
		}


		public override void EnableAnimation(bool _value)
		{
			base.EnableAnimation(_value);

			for (var i = 0; i < secondaryAnimators.Count; i++)
			{
				secondaryAnimators[i].enabled = _value;
			}
		}

		public override void StopAnimations()
		{
			base.StopAnimations();

			for (var i = 0; i < secondaryAnimators.Count; i++)
			{
				secondaryAnimators[i].StopPlayback();
			}
		}

		/// <summary>
		/// Takes the last matching clip across all secondary controllers; a length of zero or no
		/// match defers to the base version.
		/// </summary>
		protected override float GetAnimationClipLength(string name)
		{
			var animTime = 0f;
			for (var i = 0; i < secondaryAnimators.Count; i++)
			{
				for (var j = 0; j < secondaryAnimators[i].runtimeAnimatorController.animationClips.Length; j++)
				{
					var clip = secondaryAnimators[i].runtimeAnimatorController.animationClips[j];
					if (clip.name.Equals(name))
					{
						animTime = clip.length;
					}
				}
			}

			if (animTime <= 0)
			{
				return base.GetAnimationClipLength(name);
			}

			return animTime;
		}

		/// <summary>
		/// Stops at the first hash match, secondary states first; when neither table matches,
		/// nothing is updated.
		/// </summary>
		public override void SetAnimationIsPlaying(int hashId, bool state)
		{
			var hash = false;

			foreach (var keys in secondaryAnimationStates.Keys)
			{
				if (secondaryAnimationStates[keys].Hash == hashId)
				{
					secondaryAnimationStates[keys].AnimationIsPlaying = state;
					hash = true;
					break;
				}
			}

			if (!hash)
			{
				foreach (var keys in animationStates.Keys)
				{
					if (animationStates[keys].Hash == hashId)
					{
						animationStates[keys].AnimationIsPlaying = state;
						break;
					}
				}
			}
		}

		public override void StopAllAnimationsParameters()
		{
			SetMovement(0);
			SetMovements(0, 0);
			SetMovementMultiplier(1);

			// For every secondary animator, any secondary bool still true is switched off, and
			// every secondary state is flagged as not playing.
			for (var i = 0; i < secondaryAnimators.Count; i++)
			{
				foreach (var key in secondaryAnimationStates.Keys)
				{
					secondaryAnimationStates[key].AnimationIsPlaying = false;
					if (secondaryAnimators[i].GetBool(secondaryAnimationStates[key].Hash))
					{
						secondaryAnimators[i].SetBool(secondaryAnimationStates[key].Hash, false);
					}
				}
			}

			base.StopAllAnimationsParameters();
		}

		public override void SetMovement(float valueXY)
		{
			// The 0.1 second damping makes each call step only partway toward the target, so the
			// value reaches it over repeated frames; StopMovements writes 0 directly.
			animator.SetFloat(movementsHash, valueXY, 0.1f, Time.deltaTime);
		}

		public override void StopMovements()
		{
			animator.SetFloat(movementsHash, 0);
		}

		public override void SetMovementMultiplier(float multiplier)
		{
			animator.SetFloat(movementMultiplierHash, multiplier);
		}

		public override void ResetAllAnimationParameters()
		{
			base.ResetAllAnimationParameters();

			// Only touches the movement parameters when an animator is assigned.
			if (animator != null)
			{
				StopMovements();
				SetMovementMultiplier(1);
			}
		}

		public void PlayAnimationLeft(AnimationsParseJsonData animation)
		{
			// Dropping the pending finish handler keeps an earlier animation's handler from
			// running when this one ends.
			onPlayAnimationFinished = null;

			SetAnimationIsPlaying(animation, true);
			secondaryAnimators[0].SetTrigger(animation.Hash);

			// A looping animation is left flagged as playing, with no timer to end it.
			if (animation.IsLoop)
			{
				return;
			}

			SetCallbackAnimation(animation);
		}

		/// <summary>
		/// Same as PlayAnimationLeft but triggers secondary animator 1.
		/// </summary>
		public void PlayAnimationRight(AnimationsParseJsonData animation)
		{
			onPlayAnimationFinished = null;

			SetAnimationIsPlaying(animation, true);
			secondaryAnimators[1].SetTrigger(animation.Hash);

			if (animation.IsLoop)
			{
				return;
			}

			SetCallbackAnimation(animation);
		}

		private void SetCallbackAnimation(AnimationsParseJsonData anim)
		{
			// Waits AnimationLength minus OffsetAnimation, for example 2.0 - 0.5 = 1.5 seconds;
			// storing the id overwrites any previous one, so only the latest play counts as
			// current.
			timerId =
				EG_Singleton<EG_Core>.GetInstance().StartTimerId(anim.AnimationLength - anim.OffsetAnimation, this, cacheAction =>
					{
						(cacheAction.Context as CharacterAnimationsSpiderTank).OnAnimationEndedCallback(anim.Hash, cacheAction.GetTimerID());
					});
		}

		private void OnAnimationEndedCallback(int hash, uint endedTimerId)
		{
			SetAnimationIsPlaying(hash, false);

			if (onAnimationEnded != null)
			{
				onAnimationEnded(hash);
			}

			// A superseded timer still clears its flag and raises onAnimationEnded, but only the
			// current timer runs the finish handler, which is nulled first so it cannot run twice.
			if (endedTimerId == timerId && onPlayAnimationFinished != null)
			{
				Action onFinished = onPlayAnimationFinished;
				onPlayAnimationFinished = null;
				onFinished();
			}
		}
	}
}
