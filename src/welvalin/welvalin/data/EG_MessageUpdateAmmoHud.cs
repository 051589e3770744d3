/*
 * Carries an unsigned ammo Value, a signed MaxValue and a WeaponId for a sender. The parameterless
 * constructor zeroes only Value, while the other two start at their type defaults.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageUpdateAmmoHud : EG_Message
    {
        public uint Value { get; private set; }
        public int MaxValue { get; private set; }
        public uint WeaponId { get; private set; }

        public EG_MessageUpdateAmmoHud() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
        }
        
        public EG_MessageUpdateAmmoHud(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// Overwrites all three payload values and the sender. No relation between value and
        /// maxvalue is checked.
        /// </summary>
        public void SetData(uint senderId, uint value, int maxvalue, uint weaponId)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
            MaxValue = maxvalue;
            WeaponId = weaponId;
        }
    }
}
