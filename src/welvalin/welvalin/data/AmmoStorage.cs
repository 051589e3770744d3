/*
 * Serializable record of which ammo pack sits in a numbered slot; only the pack's ClassName string
 * is stored, not the pack object itself.
 */
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AmmoStorage
    {
        [SerializeField]
        private int slot;
        [SerializeField]
        private string ammoId = string.Empty;

        public AmmoStorage() { }
        public AmmoStorage(int slot, AmmoPack pack)
        {
            this.slot = slot;
            this.ammoId = pack.ClassName;
        }

        public int GetSlotId { get { return slot; } }
        public string GetPackId { get { return ammoId; } }
    }
}
