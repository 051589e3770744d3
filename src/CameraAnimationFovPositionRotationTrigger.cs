/*
 * Moves the camera to a cinematic pivot point and applies a configured local rotation, position
 * and field of view. Stop brings all of these back and then hands control back to the regular
 * camera. Execute pauses the camera, parks any follow targets and records the original pose. Stop
 * tweens back to that pose and starts a timer whose callback, RestoreCamera, restores the targets,
 * restarts and unpauses the camera, and runs the stop callback once.
 */
using System;
using UnityEngine;
using welvalin.welvalin.game;
using welvalin.welvalin.data;
using Cursor = UnityEngine.Cursor;
using System.Security.Principal;

public class CameraAnimationFovPositionRotationTrigger : CameraBaseTrigger 
{
    [SerializeField] 
    private float                   fovCamera                = 65.0f;
    [SerializeField] 
    private Vector3                 cameraLocalPosition      = Vector3.zero;
    [SerializeField]
    private Vector3                 cameraLocalRotation      = Vector3.zero;
    [SerializeField]
    private GameObject              cameraPivotCinematic; 
    [SerializeField]
    private float                   smoothTime               = 0.8f;
    [SerializeField]
    private float                   timeAnimationEnd         = 1.0f;
    [SerializeField]
    private bool                                       useAnimation                 = true;
    [SerializeField]
    private float                                      animationInSpeed             = 1.0f;
    [SerializeField]
    private DG.Tweening.Ease                           easyTypeIn                    = DG.Tweening.Ease.InOutFlash;

    /// <summary>
    /// Filled by Execute; Stop returns to these values, so Execute must run first.
    /// </summary>
    private Vector3                 originalCameraRotation   = Vector3.zero;
    private Vector3                 originalPosition         = Vector3.zero;

    public override void Execute(Action onfinished = null)
    {
        camera3D.SetPause(true);

        // Targets are stored only when some exist, which leaves earlier stored targets in place
        // when the list is empty.
        if(camera3D.GetTargets.Count > 0) 
        {
            camera3D.StoreTargets();
            camera3D.ClearTargets();
        }

        camera3D.SetCameraToPosition(cameraPivotCinematic.transform.position);

        // Read after the move to the pivot, so the original pose is whatever GetOriginalRotation
        // and GetOriginalPosition report at that point.
        originalCameraRotation  = camera3D.GetOriginalRotation;
        originalPosition        = camera3D.GetOriginalPosition;
        
        if(useAnimation) 
        {
            camera3D.SetCameraLocalRotationWithAnimation(cameraLocalRotation, animationInSpeed, easyTypeIn);
            camera3D.SetCameraLocalPositionWithAnimation(cameraLocalPosition, animationInSpeed, easyTypeIn);
        }
        else
        {
            camera3D.SetCameraLocalRotation(cameraLocalRotation);
            camera3D.SetCameraLocalPosition(cameraLocalPosition);
        }
        // The field of view uses animationTime from the base class, not animationInSpeed, so the
        // two can finish at different moments.
        camera3D.SetFov(fovCamera, animationTime);
    }

    /// <summary>
    /// Undoes the smoothing change that Stop makes with ChangeSmoothtime.
    /// </summary>
    public override void EndCameraAnimations()
    {
        camera3D.ResetSmoothTime();
    }

    public override void Stop(Action onFinishedStop = null)
    {
        // Kept in the base field so RestoreCamera can run it later from the timer callback.
        this.onFinishedStop = onFinishedStop;

        camera3D.ChangeSmoothtime(smoothTime);
            
        camera3D.ResetFov(timeAnimationEnd);

        if(useAnimation) 
        {
            // The return tween takes 0.3 s longer than the inbound one; with the default speed of
            // 1.0 it lasts 1.3 s and always uses InOutFlash easing.
            camera3D.SetCameraLocalRotationWithAnimation(originalCameraRotation, animationInSpeed + 0.3f, DG.Tweening.Ease.InOutFlash);
            camera3D.SetCameraLocalPositionWithAnimation(originalPosition, animationInSpeed + 0.3f, DG.Tweening.Ease.InOutFlash);
        }
        else
        {
            camera3D.SetCameraLocalRotation(originalCameraRotation);
            camera3D.SetCameraLocalPosition(originalPosition);
        }

        // The timer fires 0.4 s before timeAnimationEnd; with the default of 1.0 it fires after
        // 0.6 s, before a 1.3 s return tween has ended. The trigger is passed as context and cast
        // back inside the callback to reach RestoreCamera.
        welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().StartTimer(timeAnimationEnd - 0.4f, 
                                                                true,
                                                                this, 
                                                                (cacheAction) => {
                                                       
                                                                (cacheAction.Context as CameraAnimationFovPositionRotationTrigger).RestoreCamera();
                                                            });

    }

    private void RestoreCamera()
    {
         camera3D.RestoreTargets();
         camera3D.Restart();
         camera3D.SetPause(false);

        // Cleared after running, so a later timer cannot run the same callback twice.
        if(onFinishedStop != null)
        {
            onFinishedStop();
            onFinishedStop = null;
        }
    }
}
