// Stand-in for Steamworks.NET's SteamManager script: Steam is never started here, so Initialized stays false.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return false; }
    }
}
