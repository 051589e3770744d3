/*
 * Reads Rewired input from both the system player and player 0, so either can enter the sequence.
 * Update keeps the position in the sequence and an idle timer across frames. After the last step
 * it flips JSManager's eltadexMode, fires the event that matches the new value and, if set, starts
 * a blink on objectToBlink.
 */
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using ValriRix;

/// <summary>
/// Toggles JSManager eltadexMode when the nine actions in cheatCode are pressed in order, each
/// within timeStamp seconds of the previous one.
/// </summary>
public class EltadexModeController : MonoBehaviour
{
    public float timeStamp = 0.5f;
    public UnityEvent onEnable;
    public UnityEvent onDisable;

    private string[] cheatCode;
    private int index;
    private float timer;

    [SerializeField]
    private GameObject objectToBlink;

    void Start()
    {
        cheatCode = new string[] { "JM_Down", "JM_Down", "JM_Up", "JM_Up", "JM_Right", "JM_Left", "JM_Right", "JM_Left", "JM_A" };

        index = 0;
        timer = 0;
    }

    void Update()
    {
        timer += Time.deltaTime;

        // For example, with timeStamp 0.5, if 0.6 seconds pass after the second JM_Down, index
        // drops back to 0 and the sequence has to start over.
        if (timer > this.timeStamp)
        {
            timer = 0f;
            index = 0;
        }

        // Any pressed button that is not the expected action resets to the start, and that same
        // press does not count as a first step. A wrong JM_Down while JM_Up is expected leaves
        // index at 0, not 1.
        if ((ReInput.players.GetSystemPlayer().GetAnyButtonDown() || ReInput.players.GetPlayer(0).GetAnyButtonDown()))
        {
            if (ReInput.players.GetSystemPlayer().GetButtonDown(cheatCode[index]) || ReInput.players.GetPlayer(0).GetButtonDown(cheatCode[index]))
            {
                index++;
                timer = 0f;
            }
            else
            {
                index = 0;
                timer = 0f;
            }
        }


        // Reaching Length (9) means every step matched. Resetting index and timer here lets the
        // same sequence be entered again to toggle the mode back.
        if (this.index == this.cheatCode.Length)
        {
            index = 0;
            timer = 0;

            Singleton<JSManager>.Instance.eltadexMode = !Singleton<JSManager>.Instance.eltadexMode;

            if (JSManager.Instance.eltadexMode)
            {
                this.onEnable.Invoke();
            }
            else
            {
                this.onDisable.Invoke();
            }

            if (this.objectToBlink != null)
            {
                this.StartCoroutine(this.ObjectBlink(this.objectToBlink, JSManager.Instance.eltadexMode));
            }

        }
    }

    /// <summary>
    /// Uses WaitForSecondsRealtime, so the 0.1-second steps ignore Time.timeScale. Turning the mode
    /// on gives one off-on blink, and turning it off gives two. Each step rechecks for null because
    /// the object may be destroyed during a wait.
    /// </summary>
    private IEnumerator ObjectBlink(GameObject _object, bool active)
    {
        if (this.objectToBlink != null)
        {
            this.objectToBlink.SetActive(false);
        }

        yield return new WaitForSecondsRealtime(0.1f);

        if (this.objectToBlink != null)
        {
            this.objectToBlink.SetActive(true);
        }

        if (!active)
        {
            yield return new WaitForSecondsRealtime(0.1f);

            if (this.objectToBlink != null)
            {
                this.objectToBlink.SetActive(false);
            }
            yield return new WaitForSecondsRealtime(0.1f);

            if (this.objectToBlink != null)
            {
                this.objectToBlink.SetActive(true);
            }
        }
    }
}
