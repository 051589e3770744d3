/*
 * Holds an integer id and a locked flag for one boss-rush entry.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using UnityEngine;

public class ProfileBossRushUI : MonoBehaviour
{
    [SerializeField] GameObject lockedGO;

    int id;
    public int GetId { get { return id; } }

    /// <summary>
    /// Reads activeInHierarchy, so it also reports unlocked when a parent of the lock object is
    /// inactive.
    /// </summary>
    public bool GetLocked { get { return lockedGO.activeInHierarchy;} }

    public void SetLock(bool characterLocked)
    {
        lockedGO.SetActive(characterLocked);
    }

    public void SetId(int id)
    {
        this.id = id;
    }
}
