/*
 * Base for pickups: a detection collider that, on contact, plays every ObjectVisualsBase in
 * pickableUsage and ends the pickup. Awake caches the transform, which Init and IOnRestart need.
 * Init records the start position, shows each visual and activates the object per isActive. When
 * active, colliders are enabled from the Show callback. TriggerEnter reads the target id, calls
 * Use(null) on each visual, then OnEndPickup, which subclasses extend after it disables the
 * colliders. IOnRestart resets all of this.
 */
using welvalin;
using welvalin.welvalin.game;
using UnityEngine;

public abstract class Pickable : MonoBehaviour, IRestart
{
	[SerializeField]
	protected DetectionComponentGO detection;
	[SerializeField]
	protected ObjectVisualsBase[] pickableUsage;
	[SerializeField]
	protected bool isActive = false;
	[SerializeField]
	protected uint customId = 0;

	protected Transform tr;
	protected uint targetId;

	/// <summary>
	/// Set by SetCallbacks and cleared in IDestroy and IOnRestart, so it must be set again after
	/// each restart.
	/// </summary>
	protected System.Action<uint, Pickable> OnFinishedInteractionCallback;

	/// <summary>
	/// Field default kept until Init records the real start position.
	/// </summary>
	protected Vector3 initialPosition = new Vector3(-5000f, -5000f, -5000f);

	public uint GetCustomId
    {
        get { return customId; }
    }

    public uint GetTargetId
    {
        get { return targetId; }
    }

    protected virtual void Awake()
    {
		tr = this.transform;
    }

	public void SetCallbacks(System.Action<uint, Pickable> onfinishedInteraction)
    {
		OnFinishedInteractionCallback = onfinishedInteraction;
    }

    public virtual void Init()
	{
		this.targetId = 0;
		this.initialPosition = tr.position;
		// With an empty pickableUsage, no Show runs, so Init never enables the colliders even when
		// isActive is true.
		if (pickableUsage.Length > 0)
		{
			for (int i = 0; i < pickableUsage.Length; i++)
			{
				if (isActive)
				{
					// Colliders are armed via OnFinishShowingPickable, so with several visuals
					// EnableColliders runs once per completed Show.
					pickableUsage[i].Show(OnFinishShowingPickable);
				}
				else
                {
					pickableUsage[i].Show(EmptyCallback);
				}
			}
		}

		gameObject.SetActive(isActive);
	}

	public virtual void IDestroy()
	{
		if (detection != null)
		{
			DisableColliders();
		}

		this.OnFinishedInteractionCallback = null;
	}

	public virtual void IOnRestart()
	{
		this.OnFinishedInteractionCallback = null;
		tr.position = this.initialPosition;
		// Unlike IDestroy, this does not null-check detection, so detection must be assigned.
		detection.DisableCollider();
		detection.OnEvntTriggerEnter = null;
		detection.OnEvntTriggerExit = null;

		for (int i = 0; i < pickableUsage.Length; i++)
		{
			pickableUsage[i].Restart();
		}

		targetId = 0;
		if (isActive)
		{
			// EnableObject arms the colliders directly, without waiting for any Show to complete.
			EnableObject();
		}
		else
		{
			DisableObject();
		}
	}

	public void EnableObject()
	{
		gameObject.SetActive(true);
		EnableColliders();
	}

	protected void DisableObject()
	{
		gameObject.SetActive(false);
		DisableColliders();
	}

	/// <summary>
	/// Re-inits and shows every visual, then moves the object, but does not enable colliders.
	/// </summary>
	public virtual void EnableVisualObject(Vector3 newPosition)
	{
		gameObject.SetActive(true);
		for (int i = 0; i < pickableUsage.Length; i++)
		{
			pickableUsage[i].Init();
			pickableUsage[i].Show(null);
		}
		tr.position = newPosition;
	}

	public virtual void DisableVisualObject()
	{
		gameObject.SetActive(false);
	}

	private void EnableColliders()
	{
		detection.EnableCollider();
		detection.OnEvntTriggerEnter = TriggerEnter;
		detection.OnEvntTriggerExit = TriggerExit;
	}

	private void DisableColliders()
    {
		detection.DisableCollider();
		detection.OnEvntTriggerEnter = null;
		detection.OnEvntTriggerExit = null;
	}

    private void TriggerEnter(Transform transform)
    {
        ITarget target = transform.GetComponent<ITarget>();
        // If the collider has no ITarget, targetId keeps its previous value, which is 0 after
        // Init, IOnRestart or TriggerExit.
        if (target != null)
            targetId = target.IGetId;

        for (int i = 0; i < pickableUsage.Length; i++)
        {
            pickableUsage[i].Use(null);
        }

        // OnEndPickup disables the colliders, so a pickup triggers once until they are enabled
        // again.
        OnEndPickup();
    }

	private void TriggerExit(Transform transform)
    {
		targetId = 0;
	}

	private void OnFinishShowingPickable()
    {
		EnableColliders();
	}

	protected virtual void OnEndPickup()
	{
		DisableColliders();
	}

	private void EmptyCallback()
    {
	}
}
