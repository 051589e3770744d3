/*
 * Forwards messages to Unity's console; warnings go through the normal log, and a new line logs an
 * empty string.
 */
using UnityEngine;

public class JSOnScreenLog : MonoBehaviour
{
    public static void Add(string msg)
    {
        Debug.Log(msg);
	}

    public static void AddError(string msg)
    {
        Debug.LogError(msg);
    }

    public static void AddWarning(string msg)
    {
        Add(msg);
    }

    public static void AddNewLine()
    {
        Add("");
    }
}
