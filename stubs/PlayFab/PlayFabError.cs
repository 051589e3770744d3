// Stand-in for PlayFab's PlayFabError: the endpoint and message of a failed call.
namespace PlayFab
{
    public class PlayFabError
    {
        public string ApiEndpoint;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + ErrorMessage;
        }
    }
}
