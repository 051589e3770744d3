/*
 * Shows a bar and its border as a pair: both are hidden from Awake until Show is called. SetValue
 * writes the bar sprite's fillAmount directly without clamping, and Hide conceals both again.
 */
using UnityEngine;

public class ProgressBarUI : MonoBehaviour
{
    [SerializeField] private UISprite barBorderSpr;
    [SerializeField] private UISprite barSpr;

    private void Awake()
    {
        barBorderSpr.enabled = false;
        barSpr.enabled = false;
    }

    public void Show()
    {
        barBorderSpr.enabled = true;
        barSpr.enabled = true;
    }

    public void SetValue(float value)
    {
        barSpr.fillAmount = value;
    }

    public void Hide()
    {
        barBorderSpr.enabled = false;
        barSpr.enabled = false;
    }
}
