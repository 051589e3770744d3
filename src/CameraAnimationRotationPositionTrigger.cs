/*
 * Tweens the camera's field of view, local rotation and local position to configured values, and
 * tweens them back on Stop. Execute records the original pose and field of view, pauses the
 * camera, and runs the caller's callback when the position tween completes. Stop uses stopTime and
 * easeTypeOut for the return. When its position tween completes, it unpauses the camera and runs
 * the stop callback.
 */
using System;
using UnityEngine;
using welvalin.welvalin.game;
using welvalin.welvalin.data;
using Cursor = UnityEngine.Cursor;
using System.Security.Principal;
using DG.Tweening;

public class CameraAnimationRotationPositionTrigger : CameraBaseTrigger 
{
    [SerializeField] 
    private float                   fovCamera               = 65.0f;
    [SerializeField] 
    private Vector3                 cameraPosition          = Vector3.zero;
    [SerializeField]
    private Vector3                 cameraRotation          = Vector3.zero;
    [SerializeField]
    private DG.Tweening.Ease        easeTypeIn              = DG.Tweening.Ease.Linear;
    [SerializeField]
    private DG.Tweening.Ease        easeTypeOut             = DG.Tweening.Ease.Linear;
    [SerializeField]
    private float                   stopTime                = 0.3f;

    private Vector3                 originalCameraRotation   = Vector3.zero;
    private Vector3                 originalPosition         = Vector3.zero;
    /// <summary>
    /// Read from GetCameraFov at the start of Execute; Stop tweens the current field of view back
    /// to it.
    /// </summary>
    private float                   originalFov              = 0;

    public override void Execute(Action onfinished = null)
    {
        onFinishedExecute           = onfinished;

        originalCameraRotation  = camera3D.GetOriginalRotation;
        originalPosition        = camera3D.GetOriginalPosition;

        camera3D.SetPause(true);        
        
        originalFov = camera3D.GetCameraFov;

        // DOTween.To tweens the value through the getter and setter; for example, starting at 60
        // and targeting 65 over 1 s, it passes about 62.5 halfway with linear easing.
        DOTween.To(()=> camera3D.GetCameraCurrentFov, x=> camera3D.SetCameraCurrentFov(x), fovCamera, animationTime);
        
        camera3D.SetCameraLocalRotationWithAnimation(cameraRotation, animationTime, easeTypeIn);
        // Only the position tween carries the completion callback, on the assumption that it
        // finishes with the rotation tween since both use the same duration and ease.
        camera3D.SetCameraLocalPositionWithAnimation(cameraPosition, animationTime, easeTypeIn, 
        ()=> {

            OnFinishedAction();

        });
    }

    public override void Stop(Action onFinishedStop = null)
    {
        DOTween.To(()=> camera3D.GetCameraCurrentFov, x=>camera3D.SetCameraCurrentFov(x), originalFov, stopTime);

        camera3D.SetCameraLocalRotationWithAnimation(originalCameraRotation, stopTime, easeTypeOut);
        camera3D.SetCameraLocalPositionWithAnimation(originalPosition, stopTime, easeTypeOut, 
        ()=> {

            RestoreCamera();
            // The stop callback is the parameter captured by the lambda, not the base field, so
            // Restart does not clear it.
            if(onFinishedStop != null) onFinishedStop();
        });
    }

    private void RestoreCamera()
    {
        camera3D.SetPause(false);
    }

    private void OnFinishedAction()
    {
        if(onFinishedExecute != null)
        {
            onFinishedExecute();
            onFinishedExecute = null;
        }
    }
}
