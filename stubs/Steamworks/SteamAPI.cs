// Stand-in for Steamworks.NET's SteamAPI: no Steam client, so there are no callbacks to run.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static void RunCallbacks()
        {
        }
    }
}
