/*
 * Drives a sprite fill bar that animates toward a target value. A lower target calls DepleteBar at
 * once and interrupts any running step. A higher or equal target starts RefillBar unless a refill
 * is already running. Each step reschedules itself through an EG_Core timer 0.01 seconds later and
 * moves the fill by Time.deltaTime over animationSpeed. On reaching the target it snaps to it and
 * invokes the stored callback. timerId lets SetValue and Hide cancel the pending step.
 */
using System;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

public class CharacterGameUI : MonoBehaviour
{
    [Header("Progress bar")]
    [SerializeField] private UISprite barBorderSpr;
    [SerializeField] private UISprite barSpr;
    [SerializeField] private float animationSpeed=0.2f;
    [Header("Decoration")]
    [SerializeField] private UISprite circleDecorationSpr;
    /// <summary>
    /// Replaced only when SetValue receives a non-null callback, so an earlier callback survives
    /// calls made without one; ResetToValue and Hide clear it.
    /// </summary>
    private Action onAnimationEnded;

    private float newValueToUpdate;
    /// <summary>
    /// The fill that animated SetValue compares new targets against. It is updated by Show, by
    /// ResetToValue, by every depletion step and at the end of a refill.
    /// </summary>
    private float currentBarAmount;
    private float tmpCounter;

    private uint timerId;
    private bool isAnimating;

    private void OnDestroy()
    {
        onAnimationEnded = null;
    }

    public void Show()
    {
        if (circleDecorationSpr != null)
        {
            circleDecorationSpr.enabled = true;
        }

        currentBarAmount = barSpr.fillAmount;
        barBorderSpr.enabled = true;
        barSpr.enabled = true;
    }

    public void ResetToValue(float value = 1f)
    {
        onAnimationEnded = null;
        isAnimating = false;
        barSpr.fillAmount = value;
        currentBarAmount = barSpr.fillAmount;
        tmpCounter = 0;
    }

    public void SetValue(float value, bool withAnimation, Action onfinished = null)
    {
        if (onfinished != null)
        {
            onAnimationEnded = onfinished;
        }

        if (withAnimation)
        {
            newValueToUpdate = value;

            if (newValueToUpdate < currentBarAmount)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                isAnimating = false;
                // Seeds the counter so that 1 - counter / animationSpeed equals the current fill.
                // For example, fill 0.8 with speed 0.2 gives 0.04, and a 0.016 s frame then yields
                // 0.72.
                tmpCounter = (1 - barSpr.fillAmount) * animationSpeed;
                DepleteBar();
            }
            else
            {
                // The running refill reads newValueToUpdate on every step, so the raised target
                // set above is still honoured.
                if (isAnimating) return;

                isAnimating = true;
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                tmpCounter = animationSpeed;
                RefillBar();
            }
        }
        else
        {
            barSpr.fillAmount = value;
        }
    }

    public void Hide()
    {
        if (circleDecorationSpr != null)
        {
            circleDecorationSpr.enabled = false;
        }

        barBorderSpr.enabled = false;
        barSpr.enabled = false;

        isAnimating = false;
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        timerId = 0;
        onAnimationEnded = null;
    }

    void DepleteBar()
    {
        // Update Time
        float timeToDeplete = animationSpeed;
        tmpCounter += Time.deltaTime;
        float deplationMul = tmpCounter / timeToDeplete;
        
        float calculateValue = 1 - deplationMul;
        barSpr.fillAmount = calculateValue;
        currentBarAmount = barSpr.fillAmount;

        if (calculateValue > newValueToUpdate)
        {
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.01f, this,
                cacheAction => { (cacheAction.Context as CharacterGameUI).DepleteBar(); });
        }
        else
        {
            barSpr.fillAmount = newValueToUpdate;
            currentBarAmount = newValueToUpdate;
            onAnimationEnded?.Invoke();
        }
    }

    void RefillBar()
    {
        // Update Time
        float timeToReplenish = animationSpeed;
        tmpCounter -= Time.deltaTime;
        float replenishMul = tmpCounter / timeToReplenish;
        // The fill rises from currentBarAmount by elapsed time over animationSpeed. At 0.5 with
        // speed 0.2, frames of 0.02 s give 0.6, then 0.7, until the target is passed. An equal
        // target is passed on the first step and snapped to.
        float calculateValue = 1 - (replenishMul - currentBarAmount);
        barSpr.fillAmount = calculateValue;

        if (calculateValue < newValueToUpdate)
        {
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.01f, this,
                cacheAction => { (cacheAction.Context as CharacterGameUI).RefillBar(); });
        }
        else
        {
            barSpr.fillAmount = newValueToUpdate;
            currentBarAmount = newValueToUpdate;
            isAnimating = false;
            onAnimationEnded?.Invoke();
        }
    }
}
