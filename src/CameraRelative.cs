/*
 * A camera rig that follows the first transform in a target list and applies a fading random shake
 * to a child camera transform. It eases its own position toward that target plus an offset and a
 * forward lead. Awake caches the camera, its starting field of view and smoothing time, then
 * places the child camera at setupPosition with z negated. Start subscribes two shake message
 * handlers and OnDestroy removes them. Nothing moves by itself: a caller must invoke UpdateCamera
 * each frame, which runs the shake step and then, unless paused, the follow step.
 */
using welvalin.welvalin.data;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CameraRelative : MonoBehaviour
{
    [Header("Camera config")]
    [SerializeField] private float smoothTime = 1.0f;
    [SerializeField] private Vector3 setupPosition = Vector3.zero;
    [SerializeField] private Vector3 offsetFromTarget = Vector3.zero;
    [SerializeField] private float distanceFromOffset = 2;

    [SerializeField] private Transform cameraTR;

    /// <summary>
    /// Starts nonzero, so SetCameraShake ignores requests until the shake step has decayed this to
    /// zero or ResetCamera has cleared it.
    /// </summary>
    private float shakeAmount = 0.7f;
    private float shakeDuration;
    /// <summary>
    /// Per-second decay rate applied to both shakeAmount and shakeDuration; it returns to its Awake
    /// value once shakeAmount reaches zero.
    /// </summary>
    private float decreaseShakeFactor = 0.9f;
    private float initialDecreaseShakeFactor;

    private Vector3 originalRotation = Vector3.zero;
    private Vector3 originalPosition = Vector3.zero;

    private Camera cam;
    private Transform thisTR;

    private float currentFOV;
    private float defaultFOV;
    private float initialSmoothTime;

    private List<Transform> targets = new List<Transform>();
    private List<Transform> tmpTargets = new List<Transform>();

    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Rest local position of the child camera; the shake offsets around it and CamUpdate snaps
    /// back to it.
    /// </summary>
    private Vector3 tmpLocalPosition = Vector3.zero;

    private Vector3 initialPosition = Vector3.zero;
    private Vector3 centerPosition = Vector3.zero;
    private Vector3 initialOffsetFromTarget = Vector3.zero;

    private bool isPaused;

    /// <summary>
    /// Goes through SetCameraShake, so it is dropped while any shake is still running.
    /// </summary>
    void OnCameraShakeMessageReceived(EG_MessageCameraShakeForcedEffect message)
    {
        SetCameraShake(message.ShakeDuration, message.ShakeAmount, message.DecreaseShakeAmount);
    }

    /// <summary>
    /// Overwrites the shake values directly, even in the middle of a running shake.
    /// </summary>
    void OnCameraShakeMessageReceivedForce(EG_MessageCameraShakeForcedEffect message)
    {
        shakeDuration = message.ShakeDuration;
        shakeAmount = message.ShakeAmount;
        decreaseShakeFactor = message.DecreaseShakeAmount;
    }

    void Awake()
    {
        thisTR = transform;
        cam = cameraTR.GetComponent<Camera>();
        defaultFOV = cam.fieldOfView;
        currentFOV = defaultFOV;
        initialDecreaseShakeFactor = decreaseShakeFactor;
        initialSmoothTime = smoothTime;

        // z is negated, so setupPosition z = 5 gives local z = -5, behind the rig along its own
        // forward axis.
        tmpLocalPosition = Vector3.zero;
        tmpLocalPosition.x = setupPosition.x;
        tmpLocalPosition.y = setupPosition.y;
        tmpLocalPosition.z = -1.0f * setupPosition.z;

        cameraTR.localPosition = tmpLocalPosition;

        initialOffsetFromTarget = offsetFromTarget;

        // Read after the child was moved, so this equals the setup-derived local position, not the
        // scene's authored one.
        originalPosition = cam.transform.localPosition;
        originalRotation = cam.transform.localRotation.eulerAngles;
    }

    private void Start()
    {
        welvalin.EG_MessagesController<EG_MessageCameraShakeForcedEffect>.
                    AddObserver((int)GameEnums.MessageTypes.CameraShakeEffect, OnCameraShakeMessageReceived);

        welvalin.EG_MessagesController<EG_MessageCameraShakeForcedEffect>.
                    AddObserver((int)GameEnums.MessageTypes.CameraShakeEffectForced, OnCameraShakeMessageReceivedForce);
    }

    void OnDestroy()
    {
        welvalin.EG_MessagesController<EG_MessageCameraShakeForcedEffect>.
            RemoveObserver((int)GameEnums.MessageTypes.CameraShakeEffectForced, OnCameraShakeMessageReceivedForce);

        welvalin.EG_MessagesController<EG_MessageCameraShakeForcedEffect>.
             RemoveObserver((int)GameEnums.MessageTypes.CameraShakeEffect, OnCameraShakeMessageReceived);

        targets.Clear();
    }

    public void SetCameraShake(float duration, float amount, float decrease)
    {
        // With shakeAmount 0.3 and shakeDuration 0, the request is still dropped; both must be
        // zero.
        if (shakeAmount != 0.0f || shakeDuration != 0.0f) { return; }

        shakeDuration = duration;
        shakeAmount = amount;
        decreaseShakeFactor = decrease;
    }

    //Read Only
    public Camera GetCameraReadOnly { get { return cam; } }

    public Vector3 GetCameraEulerAngles
    {
        get { return cameraTR.localRotation.eulerAngles; }
    }

    public Vector3 GetCameraLocalPosition
    {
        get { return cameraTR.localPosition; }
    }

    public Vector3 GetOriginalRotation
    {
        get { return originalRotation; }
    }

    public Vector3 GetOriginalPosition
    {
        get { return originalPosition; }
    }

    public float GetCameraFov
    {
        get { return currentFOV; }
    }

    public float GetCameraCurrentFov
    {
        get { return cam.fieldOfView; }
    }

    public Vector3 GetPosition
    {
        get { return thisTR.position; }
    }

    public float GetSmoothTime
    {
        get { return smoothTime; }
    }

    public List<Transform> GetTargets
    {
        get { return targets; }
    }

    public void EnableCamera()
    {
        gameObject.SetActive(true);
    }

    public void DisableCamera()
    {
        gameObject.SetActive(false);
    }

    public void Unparent()
    {
        cam.transform.parent = null;
    }

    public void Parent()
    {
        cam.transform.parent = thisTR;
    }

    public void SetPause(bool ispaused)
    {
        isPaused = ispaused;
    }

    public void SetFov(float value, float time)
    {
        // Stored at once, so GetCameraFov reports the target value while GetCameraCurrentFov
        // reports the tweened value.
        currentFOV = value;
        DOTween.To(() => cam.fieldOfView, x => cam.fieldOfView = x, currentFOV, time);
    }

    public void SetCameraCurrentFov(float value)
    {
        cam.fieldOfView = value;
    }

    public void ChangeTargetOffset(Vector3 newoffset)
    {
        offsetFromTarget = newoffset;
    }

    public void SetTargets(List<Transform> targets)
    {
        // Keeps the caller's list itself, so ClearTargets, ResetCamera and OnDestroy also empty
        // that list.
        this.targets = targets;
    }

    public void ChangeSmoothtime(float time)
    {
        smoothTime = time;
    }

    public void SetInitialPosition()
    {
        velocity = Vector3.zero;
        if (targets == null || targets.Count == 0)
        {
            centerPosition = Vector3.zero;
        }
        else
        {
            // Only the first target counts, and y is zeroed so the center lies on the ground
            // plane.
            centerPosition = new Vector3(targets[0].position.x, 0, targets[0].position.z);
        }
        thisTR.position = centerPosition + offsetFromTarget;
        initialPosition = thisTR.position;
    }

    public void SetCameraToPositionWithOffset(Vector3 position)
    {
        thisTR.position = position + offsetFromTarget;
        centerPosition = position;
        // Zeroing velocity makes the next SmoothDamp start from rest instead of carrying earlier
        // motion.
        velocity = Vector3.zero;
    }

    public void SetCameraToPosition(Vector3 position)
    {
        thisTR.position = position;
        centerPosition = position;
        velocity = Vector3.zero;
    }

    public void SetCameraLocalRotationWithAnimation(Vector3 rotation, float speed, Ease easeType)
    {
        cameraTR.DOLocalRotate(rotation, speed).SetEase(easeType);
    }

    public void SetCameraLocalRotation(Vector3 rotation)
    {
        cameraTR.rotation = Quaternion.Euler(rotation);
    }

    public void SetCameraLocalPositionWithAnimation(Vector3 position, float speed, Ease easeType)
    {
        cameraTR.DOLocalMove(position, speed).SetEase(easeType);
    }

    public void SetCameraLocalPositionWithAnimation(Vector3 position, float speed, Ease easeType, TweenCallback oncomplete)
    {
        cameraTR.DOLocalMove(position, speed).SetEase(easeType).OnComplete(oncomplete);
    }

    public void SetCameraLocalPosition(Vector3 position)
    {
        cameraTR.localPosition = position;
    }

    public void Restart()
    {
        // Only recomputes centerPosition; the rig is not moved here.
        if (targets == null || targets.Count == 0)
        {
            centerPosition = Vector3.zero;
            return;
        }

        centerPosition = new Vector3(targets[0].position.x, 0, targets[0].position.z);
    }

    public void ClearTargets()
    {
        targets.Clear();
    }

    public void StoreTargets()
    {
        // Copies the current list so that later clears do not affect the stored set.
        tmpTargets = new List<Transform>(GetTargets);
    }

    public void RestoreTargets()
    {
        // Assigns a fresh copy, so the list handed in through SetTargets is no longer shared after
        // a restore.
        targets = new List<Transform>(tmpTargets);
        tmpTargets.Clear();
    }

    public void ResetCamera()
    {
        shakeAmount = 0.0f;
        shakeDuration = 0.0f;

        currentFOV = defaultFOV;
        cam.fieldOfView = currentFOV;

        targets.Clear();
        // initialPosition is set only by SetInitialPosition; before that call this is the world
        // origin.
        thisTR.position = initialPosition;
        velocity = Vector3.zero;
        centerPosition = initialPosition;
    }

    public void ResetTargetOffet()
    {
        offsetFromTarget = initialOffsetFromTarget;
    }

    public void ResetSmoothTime()
    {
        smoothTime = initialSmoothTime;
    }

    public void ResetFov(float time)
    {
        currentFOV = defaultFOV;
        DOTween.To(() => cam.fieldOfView, x => cam.fieldOfView = x, currentFOV, time);
    }

    //Update
    public void UpdateCamera()
    {
        // Runs before the pause check, so a shake keeps playing and decaying while following is
        // paused.
        CameraShakeEffectsUpdate();

        if (isPaused)
        {
            return;
        }

        CamUpdate();
    }

    private void CameraShakeEffectsUpdate()
    {
        if (shakeDuration > 0.0f)
        {
            // The offset lies within a sphere of radius shakeAmount, for example up to 0.5 units
            // for 0.5.
            cameraTR.localPosition = tmpLocalPosition + Random.insideUnitSphere * shakeAmount;
            shakeDuration -= Time.deltaTime * decreaseShakeFactor;
        }

        // With shakeAmount 1 and factor 2, the amount hits zero after about 0.5 s. The else branch
        // then zeroes the duration too, even if it is still positive.
        if (shakeAmount > 0.0f)
        {
            shakeAmount -= Time.deltaTime * decreaseShakeFactor;
        }
        else
        {
            shakeAmount = 0.0f;
            shakeDuration = 0.0f;

            decreaseShakeFactor = initialDecreaseShakeFactor;
        }
    }

    private void CamUpdate()
    {
        if (targets == null || targets.Count == 0) { return; }
      
        // Restores the rest position only once the shake has faded, so offsets from the shake step
        // are not overwritten mid-shake.
        if (shakeAmount <= 0.0f)
        {
            cameraTR.localPosition = tmpLocalPosition;
        }

        centerPosition = new Vector3(targets[0].position.x, 0, targets[0].position.z);

        // Goal is center + offset + forward × distance. A target at (10,3,0) facing +x, with
        // offset (0,5,-8) and distance 2, gives (12,5,-8). Speed is capped at 150 units per
        // second, and smoothDeltaTime damps frame spikes.
        thisTR.position = Vector3.SmoothDamp(thisTR.position, centerPosition + (offsetFromTarget + targets[0].forward * distanceFromOffset), ref velocity,
                                            smoothTime, 150, Time.smoothDeltaTime);
    }

    /// <summary>
    /// Reachable from the component's context menu, so setupPosition can be re-applied to the child
    /// camera outside Awake.
    /// </summary>
    [ContextMenu("Adjust camera")]
    private void AdjustCamera()
    {
        tmpLocalPosition = Vector3.zero;
        tmpLocalPosition.x = setupPosition.x;
        tmpLocalPosition.y = setupPosition.y;
        tmpLocalPosition.z = -1.0f * setupPosition.z;

        cameraTR.localPosition = tmpLocalPosition;
    }
}
