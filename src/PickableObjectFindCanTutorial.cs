/*
 * Object pickup that also unlocks two achievements: the hidden-can one and the
 * complete-secondary-missions one. With tutorials disabled, both unlock messages are posted at
 * once. Otherwise the game pauses, a 1.3 second timer opens the tutorial screen with a
 * secondary-objectives tip, and the messages are posted from RestoreGame after the screen closes,
 * just before unpausing. Both message objects are filled before the branch, so each path posts the
 * same data.
 */
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

public class PickableObjectFindCanTutorial : PickableObject
{
    TutorialScreen tutorialScreen;
    /// <summary>
    /// One message object per achievement, filled in OnEndPickup and posted later from whichever
    /// branch runs.
    /// </summary>
    EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked();
    EG_MessageAchievementUnlocked messageAchievementUnlocked2 = new EG_MessageAchievementUnlocked();

    //Methods
    protected override void OnEndPickup()
    {
        base.OnEndPickup();

        // The data is set before the tutorial check because RestoreGame posts these same objects
        // later.
        messageAchievementUnlocked.SetData(0, Constants.NakedStrings.FindHiddenCanAchievement, Constants.NakedStrings.None, false);
        messageAchievementUnlocked2.SetData(0, Constants.NakedStrings.CompleteSecondaryMissionsAchievement, Constants.NakedStrings.None, false);

        if (!EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.DisableTutorial)
        {
            EG_Core.GetInstance().GamePaused = true;
            EG_Core.GetInstance().StartTimer(1.3f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as PickableObjectFindCanTutorial).ShowTutorialTip();
            });
        }
        else
        {
            // With tutorials disabled there is no pause, so both achievements unlock immediately
            // after pickup.
            EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);
            EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked2);
        }
    }

    void ShowTutorialTip()
    {
        string[] tip =
            {
                EG_Core.GetInstance().GetString("TutorialSecondaryObjectives1"),
            };

        tutorialScreen = EG_Core.GetInstance().GetScreen<TutorialScreen>();
        tutorialScreen.InitWithPanel(1, EG_Core.GetInstance().GetString("SecondaryObjectivesTutorial"), tip, 0.1f, OkButton);
        tutorialScreen.OpenScreen();
    }

    void OkButton()
    {
        tutorialScreen.DisableControls();
        tutorialScreen.CloseScreen(RestoreGame);
    }

    void RestoreGame()
    {
        // With tutorials on, the achievements are sent only once the player has dismissed the tip
        // and the screen has closed.
        EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);
        EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked2);

        EG_Core.GetInstance().GamePaused = false;
    }
}
