/*
 * Opens a door with one or two panels that slide between a start and an end local position.
 * AnimateOpen and AnimateClose set a direction, play a sound and restart a single coroutine. The
 * coroutine moves a shared progress value in 0..1 and places each panel by interpolation.
 * Reversing mid-way continues from the current progress, so a door that is half open closes from
 * there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using welvalin;
using welvalin.welvalin.util;
using welvalin.welvalin.core;
using welvalin.welvalin.audio;

public class OpenDoorsSlidingTrigger : AbstractOpenDoors
{
    [Header("Door1")]
    [SerializeField]
    private GameObject                  door1GO;
    [SerializeField]
    private Vector3                     startPositionDoor1       = Vector3.zero;
    [SerializeField]
    private Vector3                     endPositionDoor1         = Vector3.zero;
    [Header("Door2")]
    [SerializeField]
    private GameObject                  door2GO;
    [SerializeField]
    private Vector3                     startPositionDoor2       = Vector3.zero;
    [SerializeField]
    private Vector3                     endPositionDoor2         = Vector3.zero;

    [SerializeField]
    private float                       animationSpeed           = 1.0f;
    [Header("Sound")]
    [SerializeField]
    private AudioFile                   openSound;
    [SerializeField]
    private AudioFile                   closeSound;

    /// <summary>
    /// 1 while opening and -1 while closing; it sets which way the progress moves.
    /// </summary>
    private int                         animationDirection;
    /// <summary>
    /// Shared by opening and closing: 0 is the start positions and 1 the end positions.
    /// </summary>
    private float                       animationProgress;


    public override void Init()
    {
        // Registers both sounds with the core before PlaySound uses them.
        EG_Singleton<EG_Core>.GetInstance().SetId(openSound);
        EG_Singleton<EG_Core>.GetInstance().SetId(closeSound);
    }

    public override void IOnRestart()
    {
        // The base restart runs first, so the lock state and indicators are reset before the
        // panels snap back.
        base.IOnRestart();

        // The coroutine was started by name, so stopping it by the same name ends it before the
        // panels are placed.
        StopCoroutine("AnimationRoutine");
        animationProgress = 0.0f;

        if(door1GO != null)
        {
            door1GO.transform.localPosition = startPositionDoor1;
        }

        if(door2GO != null)
        {
            door2GO.transform.localPosition = startPositionDoor2;
        }
    }

    protected override void AnimateOpen()
    {
        animationDirection = 1;
        // Stopping before starting keeps one coroutine at a time, so only the latest direction
        // applies.
        StopCoroutine("AnimationRoutine");
        StartCoroutine("AnimationRoutine");

        EG_Singleton<EG_Core>.GetInstance().PlaySound(openSound, openSound.GetVolume());
    }

    protected override void AnimateClose()
    {
        animationDirection = -1;
        StopCoroutine("AnimationRoutine");
        StartCoroutine("AnimationRoutine");

        EG_Singleton<EG_Core>.GetInstance().PlaySound(closeSound, closeSound.GetVolume());
    }

    /// <summary>
    /// Never ends by itself: it keeps running after reaching 0 or 1 until it is stopped by name.
    /// </summary>
    IEnumerator AnimationRoutine()
    {
        while (true)
        {
            // With animationSpeed 1 a full travel takes about 1 s, whatever the frame rate, and
            // with speed 2 about 0.5 s; the clamp holds progress at the end once it is reached.
            animationProgress += Time.deltaTime * animationDirection * animationSpeed;
            animationProgress = Mathf.Clamp01(animationProgress);

            if(door1GO != null)
            {
                door1GO.transform.localPosition = Vector3.Lerp(startPositionDoor1, endPositionDoor1, animationProgress);
            }

            if(door2GO != null)
            {
                door2GO.transform.localPosition = Vector3.Lerp(startPositionDoor2, endPositionDoor2, animationProgress);
            }

            yield return null;
        }
    }
}
