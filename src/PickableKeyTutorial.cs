/*
 * Key pickup that, unless tutorials are disabled in the stored options, pauses the game and opens
 * the tutorial screen with one keys tip after a 1.5 second timer. The OK button disables the
 * screen's controls and closes it, and the game is unpaused only once closing finishes.
 */
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

public class PickableKeyTutorial : PickableKey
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
            // The callback gets this instance back through cacheAction.Context and casts it,
            // instead of capturing this in the lambda.
            EG_Core.GetInstance().StartTimer(1.5f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as PickableKeyTutorial).ShowTutorialTip();
            });
        }
    }

    void ShowTutorialTip()
    {
        string[] tip =
            {
                EG_Core.GetInstance().GetString("TutorialKeys1"),
            };

        tutorialScreen = EG_Core.GetInstance().GetScreen<TutorialScreen>();
        tutorialScreen.InitWithPanel(1, EG_Core.GetInstance().GetString("KeysTutorial"), tip, 0.1f, OkButton);
        tutorialScreen.OpenScreen();
    }

    void OkButton()
    {
        tutorialScreen.DisableControls();
        // RestoreGame is passed as the close callback, so the pause lasts until the screen has
        // closed.
        tutorialScreen.CloseScreen(RestoreGame);
    }

    void RestoreGame()
    {
        EG_Core.GetInstance().GamePaused = false;
    }
}
