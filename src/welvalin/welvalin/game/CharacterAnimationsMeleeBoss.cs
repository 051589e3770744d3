/*
 * Drives a boss character through a main animator from the base class plus child animators named
 * in the animation config. InitAnimations must run first: it collects those child animators and
 * builds a table of their states keyed by parameter name. Lookups, play-state tracking and
 * parameter resets consult that table and list alongside the base data. PlayAnimationWeapon fires
 * a trigger on the first child animator and, for non-looping clips, arms a timer that later clears
 * the playing flag and raises the end callbacks.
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
	public class CharacterAnimationsMeleeBoss : CharacterAnimationsBase
	{
		private int movementMultiplierHash;
		private int movementsHash;
		private int rotationLeftRightHash;

		/// <summary>
		/// Filled in config order by InitAnimations; IReset and PlayAnimationWeapon use index 0, so
		/// at least one entry is required.
		/// </summary>
		private List<Animator> secondaryAnimators = new List<Animator>();
		/// <summary>
		/// Keyed by VariableName, so Add throws when two secondary entries share one.
		/// </summary>
		private Dictionary<string, parsedata.AnimationsParseJsonData> secondaryAnimationStates = new Dictionary<string, parsedata.AnimationsParseJsonData>();

		public override void InitAnimations(string controllername, List<ControllersAnimationParseJsonData> animations)
		{
			base.InitAnimations(controllername, animations);

			movementMultiplierHash = Animator.StringToHash(NakedStrings.AnimationMovementMultiplier);
			movementsHash = Animator.StringToHash(NakedStrings.AnimationMovement);
			rotationLeftRightHash = Animator.StringToHash(NakedStrings.AnimationRotation);

			// Every child animator whose GameObject name matches a pivot name is added, so two
			// children with the same name both end up in the list.
			var allA = thisTr.GetComponentsInChildren<Animator>();
			for (var i = 0; i < animations.Count; i++)
			{
				if (animations[i].Name.Equals(controllername))
				{
					for (var j = 0; j < animations[i].AnimationList.Count; j++)
					{
						// The first AnimationList entry is left to the base initialisation; only
						// later entries name secondary animators.
						if (j == 0)
						{
							continue;
						}

						// Animators are added before clip lengths are read below, because the
						// GetAnimationClipLength override searches only animators already in the
						// list.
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

			var animDefaultPos = GetAnimationByVariableName(NakedStrings.AnimationRestart);

			// al parar la animacion de golpear en el estado idle tenemos common_attack=4 y hay que restetar esa posicion
			//automaticamente el animator pone a 0 en el evento, si al parar las animaciones deja seteado el common_attack en 4 no pasara al estado low_idle
			animator.SetTrigger(animDefaultPos.Hash);

			secondaryAnimators[0].SetBool(NakedStrings.AnimationEndShoot, false);
		}

		/// <summary>
		/// Secondary entries are searched first, so one sharing a variable name with a base entry
		/// hides it; the base lookup runs only when none matches.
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
		/// Scans every clip of every secondary animator without stopping, so among clips sharing a
		/// name the last one found wins; no match, or a zero length, falls back to the base lookup.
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
		/// Marks only the first matching state, trying secondary states before base ones; an
		/// unknown hash changes nothing.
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
			SetRotationValue(0);

			// Turns off each secondary bool still set on every secondary animator and marks all
			// secondary states idle before the base reset runs.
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
			// Damped: each call moves the value only part of the way toward valueXY with 0.1
			// seconds of damping, so it must be repeated each frame, whereas StopMovements sets 0
			// at once.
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

		public void SetRotationValue(int value)
		{
			animator.SetInteger(rotationLeftRightHash, value);
		}

		public void ResetRotation()
		{
			// Does nothing when no animator is assigned, unlike SetRotationValue.
			if (animator != null)
			{
				animator.SetInteger(rotationLeftRightHash, 0);
			}
		}

		public override void ResetAllAnimationParameters()
		{
			base.ResetAllAnimationParameters();

			if (animator != null)
			{
				StopMovements();
				SetMovementMultiplier(1);
				ResetRotation();
			}
		}

		public override void SetBool(string variableName, bool paramId)
		{
			base.SetBool(variableName, paramId);

			for (var i = 0; i < secondaryAnimators.Count; i++)
			{
				secondaryAnimators[i].SetBool(variableName, paramId);
			}
		}

		public void PlayAnimationWeapon(AnimationsParseJsonData animation)
		{
			// Clearing the finish handler first stops one registered for an earlier animation from
			// firing when this animation's timer ends.
			onPlayAnimationFinished = null;

			SetAnimationIsPlaying(animation, true);
			secondaryAnimators[0].SetTrigger(animation.Hash);

			// Looping animations get no timer and stay marked as playing until something else
			// clears the flag.
			if (animation.IsLoop)
			{
				return;
			}

			SetCallbackAnimation(animation);
		}

		private void SetCallbackAnimation(AnimationsParseJsonData anim)
		{
			// The delay is clip length minus offset, so a 1.5 second clip with a 0.2 offset ends
			// after 1.3 seconds; timerId keeps only the newest timer, and the callback reaches the
			// private handler by casting the context back.
			timerId =
				EG_Singleton<EG_Core>.GetInstance().StartTimerId(anim.AnimationLength - anim.OffsetAnimation, this, cacheAction =>
					{
						(cacheAction.Context as CharacterAnimationsMeleeBoss).OnAnimationEndedCallback(anim.Hash, cacheAction.GetTimerID());
					});
		}

		private void OnAnimationEndedCallback(int hash, uint endedTimerId)
		{
			SetAnimationIsPlaying(hash, false);

			if (onAnimationEnded != null)
			{
				onAnimationEnded(hash);
			}

			// Every finished timer raises onAnimationEnded, but only the newest one runs the
			// finish handler, which is cleared before it runs so it fires once and can register a
			// replacement.
			if (endedTimerId == timerId && onPlayAnimationFinished != null)
			{
				Action onFinished = onPlayAnimationFinished;
				onPlayAnimationFinished = null;
				onFinished();
			}
		}
	}
}
