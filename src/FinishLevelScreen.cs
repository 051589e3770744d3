/*
 * Shows the end-of-level tally. Init works out the credit totals from completed counts times
 * per-objective rewards, stores them as targets and sets every score label to 0. Once the open
 * animation ends, a chain of DOTween count-ups runs in this order: level credits, objectives,
 * secondary objectives (skipped when none were done), kills, shots fired, then the total. Each
 * step's OnComplete starts the next one. A Continue press during the count-up snaps all labels to
 * their targets, and a later press invokes the caller's callback once. OnCloseFinished resets the
 * running values so a reopened screen counts up again.
 */
using System;
using DG.Tweening;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using UnityEngine;

public class FinishLevelScreen : EG_ScreenGamepad
{
        [SerializeField] private UILabel descriptionMissionsLbl;
        [SerializeField] private UILabel descriptionSubMissionsLbl;
        [SerializeField] private UILabel creditsForLevelLbl;
        [SerializeField] private UILabel creditsMissionsLbl;
        [SerializeField] private UILabel creditsSubMissionsLbl;
        [SerializeField] private UILabel totalCreditsLbl;
        [SerializeField] private UILabel totalKillsLbl;
        [SerializeField] private UILabel totalShotsFiredLbl;
        [SerializeField] private InfoButtonsPanelUI infoPanelUI;
        
        [Header("Sound")]
        [SerializeField] private AudioFile buttonActionTrue;
        [SerializeField] private AudioFile onScreenOpenSound;
        [SerializeField] private AudioFile soundScore;
        
        /// <summary>
        /// Passed to DOTween.To as the duration in seconds of each step, so larger values are
        /// slower; the chain has six steps when secondary objectives were completed and five
        /// otherwise.
        /// </summary>
        [SerializeField] private float animationScoreSpeed = 1;
        
        private Action onButtonContinuePressed;
        /// <summary>
        /// Final values set by Init; each matching Tmp field is tweened from zero toward one of
        /// these.
        /// </summary>
        private uint resultObjectives;
        private uint resultSecondary;
        private uint totalCredits;
        private uint creditsAdded;

        /// <summary>
        /// Running values written by the tweens; OnCloseFinished sets them back to 0 so the next
        /// opening counts up from zero.
        /// </summary>
        private uint creditsTmp;
        private uint totalTmp;
        private uint resultObjectivesTmp;
        private uint resultSecondaryTmp;
        private uint totalSecondaryMissionsDone;
        private uint resultKills;
        private uint resultShotsFired;
        private uint resultKillsTmp;
        private uint resultShotsFiredTmp;

        /// <summary>
        /// True until the last tween completes or CancelAnimations runs; while it is true, a
        /// Continue press skips the count-up instead of continuing. Set back to true on close.
        /// </summary>
        private bool isAnimating = true;
        
        public override void InitDefault()
        {
                base.InitDefault();
        
                EG_Core.GetInstance().SetId(buttonActionTrue);
                EG_Core.GetInstance().SetId(onScreenOpenSound);
                EG_Core.GetInstance().SetId(soundScore);
        }
        
        public void Init(uint credits, uint creditsObj, uint creditsSecondaryObj, uint objectivesCompleted, uint totalObjectives, 
                uint secondaryObjectivesCompleted, uint totalSecondaryObjectives, uint totalEnemiesDead, uint totalShotsFired, Action onButtonPressed)
        {
                onButtonContinuePressed = onButtonPressed;

                // Button A goes to Button_A, and only the first active controller can navigate
                // this screen.
                navigationGamepad.SetButtonCallbacks(Button_A);
                navigationGamepad.SetNavigationExclusive(true, EG_Core.GetInstance().GetGamepad().GetFirstActiveControllerId());
                
                // Labels start at 0 to match the tweens' starting values.
                creditsForLevelLbl.text = "0";
                creditsMissionsLbl.text = "0";
                creditsSubMissionsLbl.text = "0";
                totalCreditsLbl.text = "0";
                
                // For example, credits 100, three objectives at 50 and two secondary objectives at
                // 25 give 150, 50 and a total of 300.
                resultObjectives = objectivesCompleted * creditsObj;
                resultSecondary = secondaryObjectivesCompleted * creditsSecondaryObj;
                totalCredits = credits + resultObjectives + resultSecondary;
                // Kept so that AnimateThird can skip the secondary step when none were completed.
                totalSecondaryMissionsDone = secondaryObjectivesCompleted;
                
                creditsAdded = credits;
                
                totalKillsLbl.text = "0";
                totalShotsFiredLbl.text = "0";
                
                resultKills = totalEnemiesDead;
                resultShotsFired = totalShotsFired;

                // Reads as the localized label followed by completed/total, such as 3/5.
                string description = EG_Core.GetInstance().GetString(Constants.NakedStrings.ObjectivesCompleted) + " "
                                     + objectivesCompleted + "/" + totalObjectives;
                string description2 = EG_Core.GetInstance().GetString(Constants.NakedStrings.SecondaryObjectivesCompleted) + " "
                                     + secondaryObjectivesCompleted + "/" + totalSecondaryObjectives;

                descriptionMissionsLbl.text = description;
                descriptionSubMissionsLbl.text = description2;
                infoPanelUI.Hide();
        }
        
        public override void Destroy()
        {
                onButtonContinuePressed = null;
                base.Destroy();
        }
        
        protected override void OnOpening()
        {
                base.OnOpening();
                EG_Core.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume());
        }
    
        protected override void OnOpenFinished()
        {
                base.OnOpenFinished();

                // Input opens 0.35 s after the open animation while the count-up keeps running, so
                // a press can land during it and trigger the skip.
                EG_Core.GetInstance().StartTimer(0.35f, true, this,
                (cacheAction) => (cacheAction.Context as FinishLevelScreen).EnableInteraction());
                
                AnimateScores();
        }
        
        protected override void OnCloseFinished()
        {
                // Reset so that a reopening after a new Init replays the count-up from zero, with
                // skipping active again.
                isAnimating = true;
                creditsTmp = 0;
                totalTmp = 0;
                resultObjectivesTmp = 0;
                resultSecondaryTmp = 0;
                resultKillsTmp = 0;
                resultShotsFiredTmp = 0;
                onScreenCloseDoneCustomAction?.Invoke();
                onScreenCloseDoneCustomAction = null;

                base.OnCloseFinished();
        }
        
        private void EnableInteraction()
        {
                infoPanelUI.Refresh();
                EnableControls();
        }
        
        protected override void Button_A(bool ispressed, int controllerId)
        {
                if (ispressed == false) return;
                ButtonContinue();
        }
        
        private void ButtonContinue()
        {
                // Presses during the 0.35 s wait, or after the callback has fired and controls are
                // off, are dropped.
                if (!controlsEnabled) return;
                
                // A press during the count-up only snaps the labels, with no click sound; another
                // press is needed to continue.
                if (isAnimating)
                {
                        CancelAnimations();
                        return;
                }

                EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());
                
                // The callback runs once and is cleared, then controls go off; this method never
                // calls CloseScreen.
                onButtonContinuePressed?.Invoke();
                onButtonContinuePressed = null;

                DisableControls();
        }
        
        private void AnimateScores()
        {
                // First step of the chain: the tween raises creditsTmp to creditsAdded, writes it
                // to the label on every update, and calls AnimateSecond when it completes.
                DOTween.To(() => creditsTmp, x => creditsTmp = x, creditsAdded, animationScoreSpeed)
                        .OnComplete(AnimateSecond)
                        .OnUpdate(() => { creditsForLevelLbl.text = creditsTmp.ToString(); });
                
                // The score sound starts once per step, together with that step's tween.
                EG_Core.GetInstance().PlaySound(soundScore, soundScore.GetVolume());
        }

        private void AnimateSecond()
        {
                DOTween.To(() => resultObjectivesTmp, x => resultObjectivesTmp = x, resultObjectives, animationScoreSpeed)
                        .OnComplete(AnimateThird)
                        .OnUpdate(() => { creditsMissionsLbl.text = resultObjectivesTmp.ToString(); });
                
                EG_Core.GetInstance().PlaySound(soundScore, soundScore.GetVolume());
        }

        private void AnimateThird()
        {
                // With no secondary objectives completed, resultSecondary is 0 and its label
                // already shows 0, so the step is skipped and no sound plays.
                if (totalSecondaryMissionsDone == 0)
                {
                        AnimateFour();
                        return;
                }
                
                DOTween.To(() => resultSecondaryTmp, x => resultSecondaryTmp = x, resultSecondary, animationScoreSpeed)
                        .OnComplete(AnimateFour)
                        .OnUpdate(() => { creditsSubMissionsLbl.text = resultSecondaryTmp.ToString(); });
                
                EG_Core.GetInstance().PlaySound(soundScore, soundScore.GetVolume());
        }

        private void AnimateFour()
        {
                DOTween.To(() => resultKillsTmp, x => resultKillsTmp = x, resultKills, animationScoreSpeed)
                        .OnComplete(AnimateFive)
                        .OnUpdate(() => { totalKillsLbl.text = resultKillsTmp.ToString(); });
                
                EG_Core.GetInstance().PlaySound(soundScore, soundScore.GetVolume());
        }

        private void AnimateFive()
        {
                DOTween.To(() => resultShotsFiredTmp, x => resultShotsFiredTmp = x, resultShotsFired, animationScoreSpeed)
                        .OnComplete(AnimateFinalCredits)
                        .OnUpdate(() => { totalShotsFiredLbl.text = resultShotsFiredTmp.ToString(); });
                
                EG_Core.GetInstance().PlaySound(soundScore, soundScore.GetVolume());
        }

        private void AnimateFinalCredits()
        {
                // The total runs last; it is the only step that leads to AnimateFinal.
                DOTween.To(() => totalTmp, x => totalTmp = x, totalCredits, animationScoreSpeed)
                        .OnComplete(AnimateFinal)
                        .OnUpdate(() => { totalCreditsLbl.text = totalTmp.ToString(); });
                
                EG_Core.GetInstance().PlaySound(soundScore, soundScore.GetVolume());
        }

        private void AnimateFinal()
        {
                // Reached only through the final tween's OnComplete, when the full chain plays
                // out.
                isAnimating = false;
        }

        private void CancelAnimations()
        {
                // Labels take their final values directly, matching what the full chain would
                // show, including 0 for a skipped secondary step.
                creditsForLevelLbl.text = creditsAdded.ToString();
                creditsMissionsLbl.text = resultObjectives.ToString();
                creditsSubMissionsLbl.text = resultSecondary.ToString();
                totalCreditsLbl.text = totalCredits.ToString();
                totalKillsLbl.text = resultKills.ToString();
                totalShotsFiredLbl.text = resultShotsFired.ToString();
                EG_Core.GetInstance().StopSound(soundScore);
                // KillAll stops every active DOTween tween, including those of other objects,
                // without running their OnComplete. The chain therefore ends here, isAnimating is
                // cleared by hand, and the Tmp fields keep their mid-count values until close.
                DOTween.KillAll();
                isAnimating = false;
        }
}
