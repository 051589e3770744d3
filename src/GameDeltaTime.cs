/*
 * Holds one shared game time scale that starts at 1. Reset sets it back to 1.
 */
using UnityEngine;

public static class GameDeltaTime
{
    private static float deltaTime = 1f;

    public static void SetGameDeltaTime(float time)
    {
        deltaTime = time;
    }

    public static void Reset()
    {
        deltaTime = 1f;
    }
}
