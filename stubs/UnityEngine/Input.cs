// Stand-in for Unity's legacy Input and KeyCode: no device is connected, nothing is pressed.
namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        AltGr = 313
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }
    }
}
