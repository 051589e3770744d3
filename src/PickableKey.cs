/*
 * Key pickup whose customId serves as the key id and can be set through SetKeyId. Init restarts
 * every entry of pickableUsage. When the pickup ends, it posts a picked-up-key UI message with the
 * key id and the picker's targetId, plays its end sound, and then calls and clears the finish
 * callback.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

public class PickableKey : Pickable
{
    EG_MessagePickedUpKey messagePickup = new EG_MessagePickedUpKey();

    [Header("Sound")]
    [SerializeField] AudioFile endInteractionSound;

    //Methods
    public void SetKeyId(uint id)
    {
        // Overwrites customId, so the key id sent on pickup is whichever value was written last.
        customId = id;
    }

    protected override void Awake()
    {
        base.Awake();
        EG_Core.GetInstance().SetId(endInteractionSound);
    }

    public override void IDestroy()
    {
        messagePickup = null;
        base.IDestroy();
    }

    public override void Init()
    {
        base.Init();

        // Each usage entry from the base is restarted whenever the key is initialised again.
        for (int i = 0; i < pickableUsage.Length; i++)
        {
            pickableUsage[i].Restart();
        }
    }

    void PlayEndInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume(), false);
    }

    protected override void OnEndPickup()
    {
        base.OnEndPickup();

        // Unlike the object pickups, the third field is the picker's targetId rather than a
        // display name.
        messagePickup.SetData(0, customId, targetId);
        EG_MessagesController<EG_MessagePickedUpKey>.Post((int)GameEnums.MessageTypes.PickedUpKeyUI, messagePickup);

        PlayEndInteractionSound();

        if (OnFinishedInteractionCallback != null)
        {
            OnFinishedInteractionCallback(targetId, this);
            OnFinishedInteractionCallback = null;
        }

    }
}
