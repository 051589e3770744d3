/*
 * Describes an ammo type for display: current and maximum counts, the type name, an infinite flag
 * and an int Direction. The parameterless constructor starts the name as an empty string and the
 * numbers and flag at zero or false.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageUpdateAmmoTypeHud : EG_Message
    {
        public uint Value { get; private set; }
        public uint MaxValue { get; private set; }
        public string AmmoTypeName { get; private set; }
        public bool IsInfinite { get; private set; }
        public int Direction { get; private set; }

        public EG_MessageUpdateAmmoTypeHud() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
            IsInfinite = false;
            Direction = 0;
            AmmoTypeName = string.Empty;
        }
        
        /// <summary>
        /// Assigns nothing, so AmmoTypeName is null rather than empty until SetData runs.
        /// </summary>
        public EG_MessageUpdateAmmoTypeHud(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// Stores value and maxvalue unchecked. Direction keeps the signed int it is given, so
        /// negative numbers pass through, and isInfinite does not change the stored counts.
        /// </summary>
        public void SetData(uint senderId, uint value, uint maxvalue, string ammoname, bool isInfinite, int direction)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
            MaxValue = maxvalue;
            AmmoTypeName = ammoname;
            IsInfinite = isInfinite;
            Direction = direction;
        }
    }
}
