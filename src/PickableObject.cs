/*
 * Generic object pickup. When the pickup ends, it posts a picked-up-object UI message with
 * customId and its display name, plays its end sound, and then calls and clears the finish
 * callback.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

public class PickableObject : Pickable
{
    [Header("Sound")]
    [SerializeField] AudioFile endInteractionSound;

    [SerializeField] string nameObject = "item";
    /// <summary>
    /// Created once and refilled for every post.
    /// </summary>
    EG_MessagePickedUpObject messagePickup = new EG_MessagePickedUpObject();

    //Properties
    public int GetObjId => (int)customId;

    //Methods
    protected override void Awake()
    {
        base.Awake();
        EG_Core.GetInstance().SetId(endInteractionSound);
    }

    void PlayEndInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume(), false);
    }

    protected override void OnEndPickup()
    {
        base.OnEndPickup();

        messagePickup.SetData(0, customId, nameObject);
        EG_MessagesController<EG_MessagePickedUpObject>.Post((int)GameEnums.MessageTypes.PickedUpObjectUI, messagePickup);

        PlayEndInteractionSound();

        if (OnFinishedInteractionCallback != null)
        {
            OnFinishedInteractionCallback(targetId, this);
            OnFinishedInteractionCallback = null;
        }
    }
}
