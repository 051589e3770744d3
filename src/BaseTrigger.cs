/*
 * Base for collider-driven triggers. Init stores the entity id and routes the detection
 * component's enter event to the subclass's TriggerEnter, and IDestroy switches the collider off
 * and unhooks that event. IOnRestart re-enables the collider and Deactivate disables it, and the
 * triggers shown here call Deactivate after firing so they stay off until restarted.
 */
using welvalin.welvalin.game;
using System;
using UnityEngine;

[Serializable]
public abstract class BaseTrigger : MonoBehaviour, welvalin.IRestart
{
    /// <summary>
    /// The component is optional here: every method in this class null-checks it, so without one
    /// the trigger never receives enter events.
    /// </summary>
    [SerializeField] protected DetectionComponentGO detection;

    protected uint id;
    // Properties

    public uint GetId => id;

    //Methods
    public virtual void Init(uint entityid)
    {
        id = entityid;

        if (detection != null)
        {
            detection.EnableCollider();
            detection.OnEvntTriggerEnter = TriggerEnter;
        }
    }

    public virtual void IDestroy()
    {
        if(detection != null)
        {
            detection.DisableCollider();
            // Clearing the handler after disabling the collider means a destroyed trigger no
            // longer calls into TriggerEnter.
            detection.OnEvntTriggerEnter = null;
        }
    }

    public virtual void IOnRestart()
    {
        if (detection != null)
        {
            detection.EnableCollider();
        }
    }

    public virtual void Deactivate()
    {
        if (detection != null)
        {
            detection.DisableCollider();
        }
    }

    //Abstract methods
    public abstract void Activate();
    protected abstract void TriggerEnter(Transform transform);
}
