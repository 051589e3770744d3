/*
 * ResetAndPlay takes the label's current text, blanks the label and starts playback. Update then
 * reveals the text at charsPerSecond on unscaled time, so typing continues while Time.timeScale is
 * zero, and runs onFinished once everything is shown. SkipTag lets a closed bracketed tag be added
 * in one step with its neighbouring character.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Types the text of the UILabel on the same object one character at a time (NGUI colour and
/// style tags in square brackets appear whole), then runs onFinished.
/// </summary>
public class TypewriterEffectCustom : MonoBehaviour
{
    [SerializeField]
    private int charsPerSecond = 30;

    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private UILabel label = null;
    private string fullText = string.Empty;
    private int shownChars = 0;
    private float elapsed = 0.0f;
    private bool isPlaying = false;

    public void ResetAndPlay()
    {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }
        if (label == null)
        {
            return;
        }
        fullText = label.text ?? string.Empty;
        label.text = string.Empty;
        shownChars = 0;
        elapsed = 0.0f;
        isPlaying = true;
    }

    private void Update()
    {
        if (!isPlaying || label == null)
        {
            return;
        }
        elapsed += Time.unscaledDeltaTime;
        // A rate of zero or less shows the whole text in one frame. At 30 per second, 0.1 s of
        // elapsed time gives a target of 3 characters.
        int target = charsPerSecond > 0 ? Mathf.FloorToInt(elapsed * charsPerSecond) : fullText.Length;
        int typed = 0;
        while (shownChars < fullText.Length && typed < target)
        {
            // Each step jumps over any tags at the current position and then takes one visible
            // character: for "[ff0000]Hi" from 0, SkipTag returns 8, so 9 characters show
            // "[ff0000]H".
            shownChars = SkipTag(shownChars) + 1;
            typed++;
        }
        // Only the time spent on typed characters is removed, so leftover fractions carry into the
        // next frame: 3 characters at 30 per second subtract exactly 0.1 s.
        elapsed -= charsPerSecond > 0 ? (float)typed / charsPerSecond : 0.0f;
        // Tags directly after the last typed character are pulled in too, so a closing tag appears
        // with its text.
        shownChars = Mathf.Min(SkipTag(shownChars), fullText.Length);
        label.text = fullText.Substring(0, shownChars);
        if (shownChars >= fullText.Length)
        {
            isPlaying = false;
            EventDelegate.Execute(onFinished);
        }
    }

    private int SkipTag(int index)
    {
        while (index < fullText.Length && fullText[index] == '[')
        {
            int close = fullText.IndexOf(']', index);
            // An unclosed '[' stops the skip and is then typed as an ordinary character.
            if (close < 0)
            {
                break;
            }
            index = close + 1;
        }
        return index;
    }
}
