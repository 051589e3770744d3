/*
 * Base for visuals driven by the interactables: Use and Finish store a completion callback that a
 * subclass calls when its effect ends, and OnDestroy drops both callbacks. Init, Restart and Show
 * do nothing here.
 */
using System;
using welvalin.welvalin.util;
using DG.Tweening;
using UnityEngine;

public abstract class ObjectVisualsBase : MonoBehaviour
{
    [SerializeField]
    
    protected float delayToInit;
    
    protected Action onCompleteUseBase;
    protected Action onFinishedBase;
    
    /// <summary>
    /// Read by InteractableSwitchMultipleForDoors as the wait before this visual starts.
    /// </summary>
    public float GetInitialDelay => delayToInit;

    
    private void OnDestroy()
    {
        onCompleteUseBase = null;
        onFinishedBase = null;
    }

    public virtual void Init()
    {
        
    }

    public virtual void Restart()
    {
        
    }
    
    public virtual void Show(Action oncompleteShow)
    {
        
    }
    public virtual void Use(Action onCompleteUse = null)
    {
        onCompleteUseBase = onCompleteUse;
    }

    public virtual void Finish(Action onFinished = null)
    {
        onFinishedBase = onFinished;
    }
}
