/*
 * Carries a weapon's name, maximum ammo and infinite-ammo flag as a message payload. The
 * properties have private setters, so after construction SetData is the only way to fill them.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageChangeWeaponUI : EG_Message
    {
        public string WeaponName { get; private set; }
        public uint MaxAmmo { get; private set; }
        public bool IsInfinite { get; private set; }

        public EG_MessageChangeWeaponUI() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        public EG_MessageChangeWeaponUI(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// Overwrites every payload property and the sender id, and marks the message local.
        /// </summary>
        public void SetData(uint senderId, string weaponName, uint maxammo, bool isInfinite)
        {
            IsLocal = true;
            SenderId = senderId;
            WeaponName = weaponName;
            MaxAmmo = maxammo;
            IsInfinite = isInfinite;
        }
    }
}
