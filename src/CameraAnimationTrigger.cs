/*
 * Switches the camera to a cinematic pivot, setting aside its follow targets. Stop puts the camera
 * back on its original pose and targets. Execute neither pauses the camera nor calls its callback;
 * Stop does unpause it and calls its callback at once.
 */
using System;
using UnityEngine;

public class CameraAnimationTrigger : CameraBaseTrigger 
{
    [SerializeField] 
    private float                   smoothTime               = 0.8f; 
    [SerializeField]
    private GameObject              cameraPivotCinematic; 

    public override void Execute(Action onfinished = null)
    {
        // Targets are stored only when the list is not empty.
        if(camera3D.GetTargets.Count > 0)
        {
            camera3D.StoreTargets();
            camera3D.ClearTargets();
        }
        
        camera3D.SetCameraToPosition(cameraPivotCinematic.transform.position);
    }

    public override void Stop(Action onFinishedStop = null)
    {
        // Returns are tweened only when the pose differs from the original, and over 0.01 s, which
        // makes them practically a snap.
        if(camera3D.GetCameraEulerAngles != camera3D.GetOriginalRotation) 
        {
            camera3D.SetCameraLocalRotationWithAnimation(camera3D.GetOriginalRotation, 0.01f, DG.Tweening.Ease.Linear);
        } 

        if(camera3D.GetCameraLocalPosition != camera3D.GetOriginalPosition) 
        {
            camera3D.SetCameraLocalPositionWithAnimation(camera3D.GetOriginalPosition, 0.01f, DG.Tweening.Ease.Linear);
        }

        // The smoothing change lasts until EndCameraAnimations calls ResetSmoothTime.
        camera3D.ChangeSmoothtime(smoothTime);
        camera3D.ResetFov(1.0f);

        camera3D.RestoreTargets();
        camera3D.Restart();
        camera3D.SetPause(false);

        if(onFinishedStop != null)
        {
            onFinishedStop();
            onFinishedStop = null;
        }
    }

    public override void EndCameraAnimations()
    {
        camera3D.ResetSmoothTime();
    }

    /// <summary>
    /// Overrides the base Restart with nothing, so onFinishedExecute is not cleared here.
    /// </summary>
    public override void Restart()
    {
       
    }

}
