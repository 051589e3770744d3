/*
 * Pairs a trigger detector with a visual effect to form a level end point. Init stores the
 * callback and hides the effect. ActivePoint hooks the detector's enter event and shows the
 * effect. The first entry then disables the collider, hides the effect and passes the entering
 * transform to the callback. DeactivePoint unhooks the event and hides the effect without calling
 * back.
 */
using System;
using UnityEngine;

using welvalin.welvalin.game;

public class EndLevelPoint : MonoBehaviour
{
    //---------------------------------------------------    
    // Inspector Variables
    //---------------------------------------------------    
    [SerializeField]
    private DetectionComponentGO detection;
    [SerializeField]
    private GameObject effectGO;

    private Action<Transform> OnObjectDetected;

    //---------------------------------------------------    
    // Getters and Setters
    //---------------------------------------------------    
    public DetectionComponentGO GetDetection
    {
        get { return detection; }
    }

    //---------------------------------------------------    
    // Public Methods
    //---------------------------------------------------    

    void Start()
    {
        effectGO.SetActive(false);
    }

    public void ActivePoint()
    {
        // Plain assignment replaces any handler already set on the detector rather than adding to
        // it.
        detection.OnEvntTriggerEnter = TriggerEnter;

        effectGO.SetActive(true);
    }

    public void DeactivePoint()
    {
        detection.OnEvntTriggerEnter = null;

        effectGO.SetActive(false);
    }

    void OnDestroy()
    {
        OnObjectDetected = null;
        detection.OnEvntTriggerEnter = null;
    }

    public void Init(Action<Transform> onObjectDetected)
    {
        OnObjectDetected = onObjectDetected;
        effectGO.SetActive(false);
    }

    void TriggerEnter(Transform transform)
    {
        // The collider is turned off before the callback runs, so a further entry cannot report
        // again during this activation.
        detection.DisableCollider();
        effectGO.SetActive(false);

        if (OnObjectDetected != null)
        {
            OnObjectDetected(transform);
        }
    }
}
