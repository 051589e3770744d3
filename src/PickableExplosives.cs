/*
 * Explosives pickup that reports the pickup to the UI and to the owner that registered a callback.
 * OnEndPickup posts the picked-up message and plays the end sound. It then invokes
 * OnFinishedInteractionCallback once with targetId and this instance. The visual enable and
 * disable overrides also start and stop a BaseFX effect.
 */
using welvalin;
using welvalin.welvalin.core;
using UnityEngine;
using welvalin.welvalin.data;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;

public class PickableExplosives : Pickable
{
	[SerializeField]
	private string nameObject = "item";
	[SerializeField]
	private BaseFX effect;
	[Header("Sound")]
	[SerializeField]
	private AudioFile endInteractionSound;

	private EG_MessagePickedUpObject messagePickup = new EG_MessagePickedUpObject();

    protected override void Awake()
    {
        base.Awake();
        EG_Singleton<EG_Core>.GetInstance().SetId(endInteractionSound);
    }

    private void PlayEndInteractionSound()
    {
        EG_Singleton<EG_Core>.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume(), false);
    }

    protected override void OnEndPickup()
	{
		base.OnEndPickup();

        messagePickup.SetData(0, customId, nameObject);
		EG_MessagesController<EG_MessagePickedUpObject>.Post((int)GameEnums.MessageTypes.PickedUpObjectUI, messagePickup);
		PlayEndInteractionSound();
        // Cleared after one call, so a later pickup reports nothing until SetCallbacks is called
        // again.
        if (OnFinishedInteractionCallback != null)
        {
            OnFinishedInteractionCallback(targetId, this);
            OnFinishedInteractionCallback = null;
        }
	}

    public override void EnableVisualObject(Vector3 newPosition)
    {
        base.EnableVisualObject(newPosition);

        // The effect's GameObject is activated before PlayEffect is called.
        effect.gameObject.SetActive(true);
        effect.PlayEffect(0, null);
    }

    public override void DisableVisualObject()
    {
        // The effect is stopped and deactivated before the base call deactivates the pickup
        // itself.
        effect.StopEffect();
        effect.gameObject.SetActive(false);

        base.DisableVisualObject();
    }
}
