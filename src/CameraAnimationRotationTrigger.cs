/*
 * Rotates the camera to a set angle, changes its field of view and shifts its target offset, then
 * reverses all three on Stop. Both Execute and Stop run their callbacks at once, without waiting
 * for the tweens.
 */
using System;
using UnityEngine;
using welvalin.welvalin.game;
using welvalin.welvalin.data;
using Cursor = UnityEngine.Cursor;
using System.Security.Principal;

public class CameraAnimationRotationTrigger : CameraBaseTrigger 
{
     [SerializeField] 
    private float                   fovCamera                = 65.0f;
    [SerializeField]
    private Vector3                 cameraRotation           = Vector3.zero;
    [SerializeField]
    private Vector3                 cameraOffset             = Vector3.zero; 
    
    private Vector3                 originalCameraRotation   = Vector3.zero;

    public override void Execute(Action onfinished = null)
    {
        // Stop rotates back to this value, so Execute must run before Stop.
        originalCameraRotation  = camera3D.GetOriginalRotation;

        camera3D.SetFov(fovCamera, animationTime);
        camera3D.SetCameraLocalRotationWithAnimation(cameraRotation, animationTime, DG.Tweening.Ease.Linear);

        camera3D.ChangeTargetOffset(cameraOffset);

        if(onfinished != null)
        {
            onfinished();
            onfinished = null;
        }
    }

   

    public override void Stop(Action onFinishedStop = null)
    {
        // The return is slower than the way in: with the default animationTime of 1.0, the field
        // of view resets over 1.8 s and the rotation over 2.0 s.
        camera3D.ResetFov(animationTime + 0.8f);
        
        camera3D.ResetTargetOffet();
        
        camera3D.SetCameraLocalRotationWithAnimation( originalCameraRotation, animationTime + 1.0f, DG.Tweening.Ease.Linear);

        if(onFinishedStop != null)
        {
            onFinishedStop();
            onFinishedStop = null;
        }
    }
}
