/*
 * Base for camera triggers: it supplies the shared camera reference, a default animation time and
 * callback slots. Its virtual methods do nothing, so each subclass overrides only the steps it
 * needs. Restart clears only the Execute callback.
 */
using System;
using UnityEngine;

public class CameraBaseTrigger : MonoBehaviour 
{
     [SerializeField]
    protected CameraRelative    camera3D;
    [SerializeField]
    protected float             animationTime           = 1.0f; 
    
    protected Action            onFinishedExecute;
    protected Action            onFinishedStop;

    /// <summary>
    /// Drops both callbacks, so a pending one is never invoked through this object after it is
    /// destroyed.
    /// </summary>
    private void OnDestroy() 
    {
        onFinishedExecute = null;
        onFinishedStop = null;
    }

    public virtual void Execute(Action onfinished = null)
    {
        
    }

    public virtual void Stop(Action onFinishedStop = null)
    {
        
    }

    public virtual void EndCameraAnimations()
    {
        
    }

    public virtual void Restart()
    {
        onFinishedExecute = null;
    }
}
