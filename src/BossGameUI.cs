/*
 * Fans boss HUD calls out to every panel, and each panel reacts only to calls that carry the id it
 * holds. Init must run first: it clears all panels and binds the stage's boss ids to the panels
 * whose boss number matches. When no panel matches, it falls back to the first panel.
 */
using System;
using UnityEngine;

public class BossGameUI : MonoBehaviour
{
    [SerializeField] private BossMultipleGameUI[] bossMultipleGameUis;

    public void ResetUi()
    {
        for (int i = 0; i < bossMultipleGameUis.Length; i++)
        {
            bossMultipleGameUis[i].ResetUi();
        }
    }

    public void Init(int bossNumber, uint[] bossesIds)
    {
        //reset all ui
        for (int i = 0; i < bossMultipleGameUis.Length; i++)
        {
            // Setting id 0 and then calling Hide(0) matches every panel, so all panels start
            // hidden and unbound.
            bossMultipleGameUis[i].SetId(0);
            bossMultipleGameUis[i].Hide(0);
        }

        //update ui with case of there is more than one boss on stage
        bool matchUiExist = false;
        int tmpCounter = 0;

        for (int i = 0; i < bossMultipleGameUis.Length; i++)
        {
            if (bossMultipleGameUis[i].GetBossNumber == bossNumber)
            {
                matchUiExist = true;
                // bossesIds needs at least one entry, because index 0 is read. With a single boss,
                // only the first matching panel is bound, and it is not hidden.
                if (bossesIds.Length < 2)
                {
                    bossMultipleGameUis[i].SetId(bossesIds[0]);
                    break;
                }

                // For example, with boss number 2, ids {7, 9} and panels numbered {1, 2, 2}, the
                // second panel gets 7 and the third gets 9, and both stay hidden until Show.
                if (tmpCounter < bossesIds.Length)
                {
                    bossMultipleGameUis[i].SetId(bossesIds[tmpCounter]);
                    bossMultipleGameUis[i].Hide(bossesIds[tmpCounter]);
                    tmpCounter++;
                }
            }
        }

        if (!matchUiExist)
        {
            //set the first
            bossMultipleGameUis[0].SetId(bossesIds[0]);
        }
    }

    public void Show(string bossname, string imgname, uint id)
    {
        for (int i = 0; i < bossMultipleGameUis.Length; i++)
        {
            bossMultipleGameUis[i].Show(bossname, imgname, id);
        }
    }

    public void Hide(uint id)
    {
        for (int i = 0; i < bossMultipleGameUis.Length; i++)
        {
            bossMultipleGameUis[i].Hide(id);
        }
    }

    public void HideAll()
    {
        for (int i = 0; i < bossMultipleGameUis.Length; i++)
        {
            bossMultipleGameUis[i].HideAll();
        }
    }

    public void UpdateHealth(float value, uint id, Action onAnimationEnded)
    {
        for (int i = 0; i < bossMultipleGameUis.Length; i++)
        {
            bossMultipleGameUis[i].UpdateHealth(value, id, onAnimationEnded);
        }
    }

    public void UpdateShield(float value, uint id)
    {
        for (int i = 0; i < bossMultipleGameUis.Length; i++)
        {
            bossMultipleGameUis[i].UpdateShield(value, id);
        }
    }
}
