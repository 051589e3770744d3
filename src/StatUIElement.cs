/*
 * Shows a stat as a row of slot objects, filled up to a value. Init resets the row and fills the
 * starting amount at once. IncreaseStat then plays an effect on each slot being added, and each
 * finished effect fills the next slot. currentStatPositionId counts the filled slots and is the
 * index the next slot is filled at.
 */
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using UnityEngine;

public class StatUIElement : MonoBehaviour
{
    [SerializeField] GameObject[] statsGO = null;
    [SerializeField] GameObject[] animationStatsGO = null;
    /// <summary>
    /// Names the attribute this row stands for.
    /// </summary>
    [SerializeField] GameEnums.AttributeType statName = GameEnums.AttributeType.Max;
    [SerializeField] UILabel costLbl;

    /// <summary>
    /// Number of filled slots, from 0 to statsGO.Length; also the index of the next slot to fill.
    /// </summary>
    int currentStatPositionId = 0;

    INavigationItemEffect [] animationStats = null;

    System.Action onAnimationFinished = null;

    public GameEnums.AttributeType GetName { get { return statName; } }
    public bool CheckIfCanUpdate { 
        get { 
            // True while at least one slot is still empty.
            if (currentStatPositionId < statsGO.Length) return true;
            return false;
        }
    }

    public UILabel GetCostLabel { get{ return costLbl; } }
    
    void OnDestroy()
    {
        onAnimationFinished = null;
    }

    public void Init (string cost, int initialValue)
    {
        // Effect i is expected to belong to slot i, since both arrays are indexed by the same slot
        // position.
        animationStats = new INavigationItemEffect[animationStatsGO.Length];
        for (int i = 0; i < animationStatsGO.Length; i++)
        {
            animationStats [i] = animationStatsGO [i].GetComponent <INavigationItemEffect> ();
            animationStats [i].Init ();
        }

        currentStatPositionId = 0;

        if (costLbl != null) costLbl.text = cost;

        // Every slot and effect is reset before filling, so an Init on a used row starts over from
        // empty.
        EmptyBar();
        SetStat(initialValue);
    }

    void EmptyBar()
    {
        onAnimationFinished = null;

        for (int i = 0; i < statsGO.Length; i++)
        {
            statsGO[i].SetActive(false);
        }
        for (int i = 0; i < animationStats.Length; i++)
        {
            animationStats[i].DoDisableEffect(null);
        }
    }

    private void SetStat (int amount)
    {
        int to = amount;
        // Caps the fill at the row length; filling 7 of 5 slots turns on slots 0 to 4 and leaves
        // the position at 5.
        if (amount > statsGO.Length)
        {
            to = statsGO.Length;
        }

        for (int i = currentStatPositionId; i < to; i++)
        {
            statsGO[i].SetActive(true);
        }

        currentStatPositionId = to;
    }

    public void IncreaseStat (int amount, System.Action onAnimationFinished)
    {
        this.onAnimationFinished = onAnimationFinished;
        // Animates only the slots past the current position up to the cap; with 2 of 5 filled and
        // amount 2, effects play on slots 2 and 3.
        int to = amount + currentStatPositionId;
        if (amount + currentStatPositionId > statsGO.Length)
        {
            to = statsGO.Length;
        }

        for (int i = currentStatPositionId; i < to; i++)
        {
            animationStats[i].DoItemEffect(OnItemAnimatedEnd);
        }
    }

    /// <summary>
    /// Each finished effect fills the slot at the current position and moves one slot on, whichever
    /// effect ended.
    /// </summary>
    void OnItemAnimatedEnd ()
    {
        animationStats[currentStatPositionId].DoDisableEffect(null);
        statsGO[currentStatPositionId].SetActive(true);
        currentStatPositionId ++;

        // The first finished effect runs the callback and clears it, so it runs once per
        // IncreaseStat call.
        if (onAnimationFinished != null)
        {
            onAnimationFinished();
            onAnimationFinished = null;
        }
    }

}
