using UnityEngine;

namespace ValriRix
{
    /// <summary>
    /// Empty serializable component that also runs in edit mode; it has no members.
    /// </summary>
    [System.Serializable]
    [ExecuteInEditMode]
    public class PlayerPrefsEmulator : MonoBehaviour
    {

    }
}
