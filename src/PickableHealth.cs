/*
 * Health pickup. When the pickup ends, it posts a picked-up-object UI message, plays its end
 * sound, calls the one-shot finish callback and clears it, and then posts a health-pack HUD update
 * for the picker. The two message objects are created once and reused for every post. OnEndPickup
 * needs both to be non-null, so it must not run after IDestroy has cleared them.
 */
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;
using welvalin.welvalin.audio;

public class PickableHealth : Pickable
{
    [Header("Sound")]
    [SerializeField] AudioFile endInteractionSound;
    
    [SerializeField] int health = 50;
    [SerializeField] string nameObject = "item";

    EG_MessagePickedUpObject messagePickup = new EG_MessagePickedUpObject();
    EG_MessageUpdateHealthHud messagePickupHealth = new EG_MessageUpdateHealthHud();
    //Properties
    public int GetHealthValue => health;

    //Methods
    protected override void Awake()
    {
        base.Awake();
        // The end sound goes through SetId in Awake, before any pickup can end and play it.
        EG_Core.GetInstance().SetId(endInteractionSound);
    }

    public override void IDestroy()
    {
        messagePickup = null;
        messagePickupHealth = null;
        base.IDestroy();
    }

    public void PlayEndInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume(), false);
    }

    protected override void OnEndPickup()
    {
        base.OnEndPickup();

        // customId comes from the Pickable base and is sent along with the display name.
        messagePickup.SetData(0, customId, nameObject);
        EG_MessagesController<EG_MessagePickedUpObject>.Post((int)GameEnums.MessageTypes.PickedUpObjectUI, messagePickup);

        PlayEndInteractionSound();

        // The callback is cleared after one call, so a repeated end of pickup does not notify the
        // listener again.
        if (OnFinishedInteractionCallback != null)
        {
            OnFinishedInteractionCallback(targetId, this);
            OnFinishedInteractionCallback = null;
        }

        // Sends the picker's targetId with a value of 1, not the health amount; GetHealthValue
        // exposes the amount separately.
        messagePickupHealth.SetData(targetId, 1);
        EG_MessagesController<EG_MessageUpdateHealthHud>.Post((int)GameEnums.MessageTypes.UpdateHealthPack, messagePickupHealth);
    }
}
