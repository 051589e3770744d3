/*
 * Changes only the camera's field of view and target offset, and reverses them on Stop. Both
 * callbacks run at once, while the field-of-view tween is still going.
 */
using System;
using UnityEngine;
using welvalin.welvalin.game;
using welvalin.welvalin.data;
using Cursor = UnityEngine.Cursor;
using System.Security.Principal;

public class CameraFovAnimationTrigger : CameraBaseTrigger 
{
    [SerializeField] 
    private float                   fovCamera               = 65.0f;
    [SerializeField]
    private Vector3                 cameraOffset            = Vector3.zero; 
    

    public override void Execute(Action onfinished = null)
    {
        camera3D.SetFov(fovCamera, animationTime);

        camera3D.ChangeTargetOffset(cameraOffset);
        
        if(onfinished != null)
        {
            onfinished();
            onfinished = null;
        }
    }

    public override void Stop(Action onFinishedStop = null)
    {
        // The reset is 0.8 s slower than the way in; with the default animationTime of 1.0 it
        // takes 1.8 s, while the offset resets at once.
        camera3D.ResetFov(animationTime + 0.8f);
        
        camera3D.ResetTargetOffet();

        if(onFinishedStop != null)
        {
            onFinishedStop();
            onFinishedStop = null;
        }
    }
}
