/*
 * Ammo-pack pickup that pauses the game and shows a tutorial panel before granting a slot. On
 * pickup it posts a picked-up-object UI message, plays a sound and sets GamePaused. After a 1.5 s
 * timer it opens a TutorialScreen with localized strings. The OK button closes it, then
 * RestoreGame unpauses and posts a PickedUpAmmoPackage message carrying slotNum. Init and
 * IOnRestart hide the pack when the user already has enough slots.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

public class PickableAmmoPack : Pickable
{
	[SerializeField]
	private string nameObject = "item";
	[SerializeField]
	private int slotNum = 1;
	[Header("Sound")]
    [SerializeField]
    private AudioFile endInteractionSound;

    /// <summary>
    /// Message objects are reused: each pickup calls SetData on the same instance before Post.
    /// </summary>
    private EG_MessagePickupAmmo messagePickupAmmo = new EG_MessagePickupAmmo();
    private EG_MessagePickedUpObject messagePickup = new EG_MessagePickedUpObject();
    private TutorialScreen messageScreen;

    protected override void Awake()
    {
        base.Awake();
        EG_Singleton<EG_Core>.GetInstance().SetId(endInteractionSound);
    }

    public override void IDestroy()
    {
        this.messagePickupAmmo = null;
        this.messagePickup = null;
        base.IDestroy();
    }

    public override void Init()
	{
		base.Init();
		// The pack is disabled when total slots reach slotNum; with slotNum 2, a user with 2 slots
		// sees none, one with 1 slot sees it.
		if(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetTotalSlots >= slotNum)
        {
			this.DisableObject();
		}
	}

    public override void IOnRestart()
    {
        base.IOnRestart();
        // The check runs after base.IOnRestart, overriding the isActive-based enable it may have
        // just done.
        if (EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetTotalSlots >= slotNum)
        {
            this.DisableObject();
        }
    }

    protected override void OnEndPickup()
	{
		base.OnEndPickup();

        messagePickup.SetData(0, customId, nameObject);
		EG_MessagesController<EG_MessagePickedUpObject>.Post((int)GameEnums.MessageTypes.PickedUpObjectUI, messagePickup);
		PlayEndInteractionSound();

        EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
        // The second argument true is passed alongside the pause set just above; ShowTutorialTip
        // runs after 1.5 s.
        EG_Singleton<EG_Core>.GetInstance().StartTimer(1.5f, true, this, (cacheAction) =>
        {
            (cacheAction.Context as PickableAmmoPack).ShowTutorialTip();
        });
    }

    private void ShowTutorialTip()
    {
        string[] messages = new string[1] { EG_Singleton<EG_Core>.GetInstance().GetString("TutorialNewAmmoMagazine") };
        messageScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<TutorialScreen>();
        messageScreen.InitWithPanel(1, EG_Singleton<EG_Core>.GetInstance().GetString("AmmoUnlock"), messages, 0.1f, OkButton);
        messageScreen.OpenScreen();
    }

    private void OkButton()
    {
        messageScreen.DisableControls();
        // Controls are disabled before closing so the button cannot fire again; RestoreGame runs
        // when the close completes.
        messageScreen.CloseScreen(RestoreGame);
    }

    private void RestoreGame()
    {
        // Unpausing comes before the ammo message is posted.
        EG_Singleton<EG_Core>.GetInstance().GamePaused = false;

        messagePickupAmmo.SetData(0, slotNum);
        EG_MessagesController<EG_MessagePickupAmmo>.Post((int)GameEnums.MessageTypes.PickedUpAmmoPackage, messagePickupAmmo);

    }

    private void PlayEndInteractionSound()
    {
        EG_Singleton<EG_Core>.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume(), false);
    }
}
