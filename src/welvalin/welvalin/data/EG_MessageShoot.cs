/*
 * Describes one shooting request: the number of attacks, a Transform to avoid, the weapon, a
 * camera, the bullet movement type and the group. It can be built complete with the seven-argument
 * constructor or filled later with SetData, which takes the same arguments in the same order.
 */
using UnityEngine;
using welvalin.welvalin.game;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageShoot : EG_Message
    {
        public int TotalAttacks { get; private set; }
        /// <summary>
        /// Unity object references are held directly, so a Transform, weapon or camera destroyed
        /// after the message is filled will compare equal to null when read.
        /// </summary>
        public Transform ObjToAvoid { get; private set; }
        public BaseWeapon Weapon { get; private set; }
        public Camera Camera { get; private set; }
        public GameEnums.TypeMovementBullet TypeBullet { get; private set; }
        public GameEnums.GroupTypes Group { get; private set; }

        public EG_MessageShoot() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        /// <summary>
        /// Passes senderId to the base constructor and does not set IsLocal.
        /// </summary>
        public EG_MessageShoot(uint senderId, int totalAttacks, Transform objToAvoid, BaseWeapon weapon, Camera camera, GameEnums.TypeMovementBullet typeBullet, GameEnums.GroupTypes group) : base(senderId)
        {
            ObjToAvoid = objToAvoid;
            Weapon = weapon;
            Camera = camera;
            TotalAttacks = totalAttacks;
            TypeBullet = typeBullet;
            Group = group;
        }
        
        /// <summary>
        /// Unlike the constructor, this also marks the message local; every payload property is
        /// overwritten on each call.
        /// </summary>
        public void SetData(uint senderId, int totalAttacks,  Transform objToAvoid, BaseWeapon weapon,  Camera camera, GameEnums.TypeMovementBullet typeBullet, GameEnums.GroupTypes group)
        {
            IsLocal = true;
            SenderId = senderId;
            ObjToAvoid = objToAvoid;
            Weapon = weapon;
            Camera = camera;
            TotalAttacks = totalAttacks;
            TypeBullet = typeBullet;
            Group = group;
        }
    }
}
