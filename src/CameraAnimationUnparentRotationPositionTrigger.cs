/*
 * Works like the rotation-position trigger, but detaches the camera with Unparent before its
 * tweens and reattaches it with Parent afterwards. Execute records the original pose and field of
 * view, unparents, pauses, and tweens to the configured values. When the position tween completes,
 * it reparents and runs the callback once. Stop reparents right away, tweens back over stopTime,
 * then unpauses and runs the stop callback.
 */
using System;
using UnityEngine;
using welvalin.welvalin.game;
using welvalin.welvalin.data;
using Cursor = UnityEngine.Cursor;
using System.Security.Principal;
using DG.Tweening;

public class CameraAnimationUnparentRotationPositionTrigger : CameraBaseTrigger 
{
    [SerializeField] 
    private float                   fovCamera                = 65.0f;
    [SerializeField] 
    private Vector3                 cameraPosition           = Vector3.zero;
    [SerializeField]
    private Vector3                 cameraRotation           = Vector3.zero;
    [SerializeField]
    private DG.Tweening.Ease        easeTypeIn               = DG.Tweening.Ease.Linear;
    [SerializeField]
    private DG.Tweening.Ease        easeTypeOut              = DG.Tweening.Ease.Linear;
    [SerializeField]
    private float                   stopTime                 = 0.3f;

    private Vector3                 originalCameraRotation   = Vector3.zero;
    private Vector3                 originalPosition         = Vector3.zero;
    private float                   originalFov              = 0;

    public override void Execute(Action onfinished = null)
    {
        onFinishedExecute           = onfinished;

        originalCameraRotation  = camera3D.GetOriginalRotation;
        originalPosition        = camera3D.GetOriginalPosition;

        // Unparent happens before the pause and the tweens, so all Execute tweens run while the
        // camera is detached.
        camera3D.Unparent(); 

        camera3D.SetPause(true);
        
        originalFov = camera3D.GetCameraFov;

        DOTween.To(()=> camera3D.GetCameraCurrentFov, x=> camera3D.SetCameraCurrentFov(x), fovCamera, animationTime);

        camera3D.SetCameraLocalRotationWithAnimation(cameraRotation, animationTime, easeTypeIn);
        camera3D.SetCameraLocalPositionWithAnimation(cameraPosition, animationTime, easeTypeIn,
        ()=> {
            OnFinishedAction();
        });
    }

    public override void Stop(Action onFinishedStop = null)
    {
        DOTween.To(()=> camera3D.GetCameraCurrentFov, x=> camera3D.SetCameraCurrentFov(x), originalFov, stopTime);

        // Parent is called before the return tweens, so they run with the camera attached again,
        // even if Stop comes before the Execute tween finishes.
        camera3D.Parent();
        camera3D.SetCameraLocalRotationWithAnimation(originalCameraRotation, stopTime, easeTypeOut);
        camera3D.SetCameraLocalPositionWithAnimation(originalPosition, stopTime, easeTypeOut, 
        ()=> {

            RestoreCamera();

            if(onFinishedStop != null)
            {
                onFinishedStop();
            }
        });
    }

    private void RestoreCamera()
    {
        camera3D.SetPause(false);
    }

    private void OnFinishedAction()
    {
        // Reattaches as soon as the inbound tween ends, so the camera stays parented between
        // Execute and Stop.
        camera3D.Parent();

        if(onFinishedExecute != null)
        {
            onFinishedExecute();
            onFinishedExecute = null;
        }
    }
}
