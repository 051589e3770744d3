/*
 * Object pickup that, unless tutorials are disabled, pauses the game and opens the tutorial screen
 * with one secondary-objectives tip after 1.3 seconds. OK disables the screen's controls and
 * closes it, and the close callback unpauses the game. With tutorials disabled it acts like a
 * plain object pickup.
 */
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

public class PickableObjectTutorial : PickableObject
{
    //Members
    TutorialScreen tutorialScreen;

    //Methods
    protected override void OnEndPickup()
    {
        base.OnEndPickup();

        if (!EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.DisableTutorial)
        {
            EG_Core.GetInstance().GamePaused = true;
            // The lambda reaches this instance through cacheAction.Context rather than capturing
            // it.
            EG_Core.GetInstance().StartTimer(1.3f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as PickableObjectTutorial).ShowTutorialTip();
            });
        }
    }

    void ShowTutorialTip()
    {
        string[] tip =
            {
                EG_Core.GetInstance().GetString("TutorialSecondaryObjectives1"),
            };

        tutorialScreen = EG_Core.GetInstance().GetScreen<TutorialScreen>();
        // The title and the tip are looked up by string key; OkButton becomes the panel's confirm
        // action.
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
        EG_Core.GetInstance().GamePaused = false;
    }
}
