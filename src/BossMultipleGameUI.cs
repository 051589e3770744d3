/*
 * Holds one boss's HUD panel: a health bar, an optional shield bar, a portrait and a name label.
 * The owning BossGameUI sends every call to all panels. So Show, Hide, UpdateHealth and
 * UpdateShield return early unless their id equals the one stored by SetId. HideAll ignores ids,
 * and ResetUi uses the stored id.
 */
using System;
using UnityEngine;

public class BossMultipleGameUI : MonoBehaviour
{
    public int GetBossNumber => bossNumber;

    [SerializeField] private CharacterGameUI characterGameUI;
    [SerializeField] private CharacterGameUI shieldGameUI;
    [SerializeField] private UISprite portraitImg;
    [SerializeField] private UILabel bossNameLbl;
    /// <summary>
    /// Set per panel in the editor; BossGameUI binds boss ids only to panels whose number equals
    /// the stage's boss number.
    /// </summary>
    [SerializeField] private int bossNumber;
    

    private uint bossId;

    public void SetId(uint id)
    {
        bossId = id;
    }

    public void ResetUi()
    {
        // Refills both bars to full and drops any pending end-of-animation callback before hiding.
        characterGameUI.ResetToValue(1);

        if (shieldGameUI != null)
        {
            shieldGameUI.ResetToValue(1);
        }

        Hide(bossId);
    }

    public void Show(string bossname, string imgname, uint id)
    {
        if (id != bossId) return;

        portraitImg.spriteName = imgname;
        bossNameLbl.text = bossname.ToUpper();
        characterGameUI.Show();

        if (shieldGameUI != null)
        {
            shieldGameUI.Show();
        }

        bossNameLbl.enabled = true;
        portraitImg.enabled = true;
    }

    public void Hide(uint id)
    {
        if (id != bossId) return;

        bossNameLbl.enabled = false;
        portraitImg.enabled = false;
        characterGameUI.Hide();

        if (shieldGameUI != null)
        {
            shieldGameUI.Hide();
        }
    }

    public void HideAll()
    {
        bossNameLbl.enabled = false;
        portraitImg.enabled = false;
        characterGameUI.Hide();

        if (shieldGameUI != null)
        {
            shieldGameUI.Hide();
        }
    }

    public void UpdateHealth(float value, uint id, Action onAnimationEnded)
    {
        if (id != bossId) return;
        characterGameUI.SetValue(value, true, onAnimationEnded);
    }

    public void UpdateShield(float value, uint id)
    {
        if (id != bossId) return;
        
        if (shieldGameUI != null)
        {
            shieldGameUI.SetValue(value, true);
        }
    }
}
