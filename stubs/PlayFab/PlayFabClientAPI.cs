// Stand-in for the PlayFab client API: there is no PlayFab service here, so every call answers through its error callback.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Fail("/Client/LoginWithCustomID", errorCallback);
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Fail("/Client/WritePlayerEvent", errorCallback);
        }

        private static void Fail(string apiEndpoint, Action<PlayFabError> errorCallback)
        {
            if (errorCallback != null)
                errorCallback(new PlayFabError { ApiEndpoint = apiEndpoint, ErrorMessage = "PlayFab service is not available" });
        }
    }
}
