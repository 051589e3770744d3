/*
 * Sends level progress to PlayFab as player events, keeping the current level and a death flag on
 * a singleton between calls. LogIn signs in with a fixed custom ID and creates the account if it
 * does not exist. A start records the level unless a death is pending, a death sets that flag, and
 * a completion sends its event and then clears both fields. Results arrive asynchronously and are
 * only logged.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomAnalyticsDataTemplate : ValriRix.Singleton<CustomAnalyticsDataTemplate>
{
    public int levelNumber = -1;
    public bool deathRestart = false;

    /// <summary>
    /// Yields once after issuing the login, so the coroutine ending says nothing about the outcome;
    /// only the two callbacks report it.
    /// </summary>
    public IEnumerator LogIn()
    {
        var request = new LoginWithCustomIDRequest { CustomId = "DefaultAccount", CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);
        yield return null;
    }

    void OnLoginSuccess(PlayFab.ClientModels.LoginResult result)
    {
        Debug.Log("Congratulations, you made your first successful API call!");
    }

    void OnLoginFailure(PlayFabError error)
    {
        Debug.LogWarning("Something went wrong with your first API call.  :(");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
    }

    public void SendLevelStartedEvent(int _levelNumber = -1)
    {
        // Example: start level 3, die, then start level 3 again sends one level_started, because
        // deathRestart is still true on the second call.
        if (deathRestart || _levelNumber == -1)
            return;

        levelNumber = _levelNumber;

        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();

        request.Body = new Dictionary<string, object> { { "levelNumber", levelNumber } };
        request.EventName = "level_started";
        PlayFabClientAPI.WritePlayerEvent(request, (result) => { Debug.Log("Success"); }, (error) => { Debug.LogError(error.GenerateErrorReport()); });

        Debug.LogError("LEVEL_STARTED: levelNumber " + levelNumber);
    }

    public void SendLevelCompletedEvent()
    {
        // Nothing is sent before a level has started or after a completion has reset the level to
        // -1.
        if (levelNumber == -1)
            return;

        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();

        request.Body = new Dictionary<string, object> { { "levelNumber", levelNumber } };
        request.EventName = "level_completed";
        PlayFabClientAPI.WritePlayerEvent(request, (result) => { Debug.Log("Success"); }, (error) => { Debug.LogError(error.GenerateErrorReport()); });

        Debug.LogError("LEVEL_COMPLETED: levelNumber " + levelNumber);

        // Resetting both fields ends the level, so later deaths or completions are ignored until
        // the next start.
        levelNumber = -1;
        deathRestart = false;
    }

    public void SendDeathEvent()
    {
        if (levelNumber == -1)
            return;

        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();

        request.Body = new Dictionary<string, object> { { "levelNumber", levelNumber } };
        request.EventName = "death";
        PlayFabClientAPI.WritePlayerEvent(request, (result) => { Debug.Log("Success"); }, (error) => { Debug.LogError(error.GenerateErrorReport()); });

        Debug.LogError("DEATH: levelNumber " + levelNumber);

        deathRestart = true;
    }
}
