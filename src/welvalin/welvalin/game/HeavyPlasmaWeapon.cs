using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    ///-<summary>
    /// Controls the flow of the heavy plasma weapon
    ///-</summary>
    [Serializable]
    public class HeavyPlasmaWeapon : BaseWeapon
    {
        /// <summary>
        /// One message object is reused for every shot, and clones share it.
        /// </summary>
        private EG_MessageShoot message = new EG_MessageShoot();

        //Constructor with default class parameters
        public HeavyPlasmaWeapon() : base()
        {

        }
        //Constructor with parameters
        public HeavyPlasmaWeapon(HeavyPlasmaWeapon data) : base(data)
        {
            message = data.message;
        }

        //Clone the actual object
        public override BaseWeapon Clone()
        {
            return new HeavyPlasmaWeapon(this);
        }

        //Destroy the current object
        public override void Destroy()
        {
            message = null;
            base.Destroy();
        }

        /// <summary>
        /// Initialization parameters of the current weapon
        /// </summary>
        /// <param name="characterUniqueId">Character Unique identificator</param>
        public override void Init(uint characterUniqueId)
        {
            characterId = characterUniqueId;
        }

        /// <summary>
        /// Set the direction parameter of the weapon
        /// </summary>
        /// <param name="newDirection">The direction to be set</param>
        public override void SetDirection(Vector3 newDirection)
        {
            // newDirection is ignored; spread is applied on top of the Direction field.
            base.SetDirection(GetDirection());
        }

        /// <summary>
        /// Attack with the current weapon
        /// </summary>
        /// <param name="camera">The camera reference</param>
        /// <param name="objToAvoid">The object to be avoided when the projectile is shooted</param>
        /// <returns>true if an attack has been performed, otherwise false</returns>
        public override bool Attack(Camera camera, Transform objToAvoid = null, Transform target = null)
        {
            isAttacking = true;

            for (int i = 0; i < WeaponGO.GetAttackPoints.Length; i++)
            {
                WeaponGO.Attack();
                // This ordering matters, because GetDirection reads Direction and not the
                // argument.
                Direction = WeaponGO.GetAttackPoints[i].forward;
                SetDirection(WeaponGO.GetAttackPoints[i].forward);
                // The message is overwritten and posted again for each attack point.
                message.SetData(this.GetCharacterId, i, objToAvoid, this, camera,
                    AmmoPacks[CurrentPackSlot].Data.TypeBullet, Group);
                EG_MessagesController<EG_MessageShoot>.Post((uint)GameEnums.MessageTypes.Shoot, message);
            }
            return true;
        }

        /// <summary>
        /// Stop the attack with the curent weapon
        /// </summary>
        public override void StopAttack()
        {
            isAttacking = false;
        }

        /// <summary>
        /// Get the direction of the shoot
        /// </summary>
        /// <returns>The vector with the direction</returns>
        private Vector3 GetDirection()
        {
            // The offset lies within plus or minus SpreadFactor; 0 means no spread.
            float angle = UnityEngine.Random.Range(-WeaponStats.SpreadFactor, WeaponStats.SpreadFactor);
            // Equal offsets on x and z skew the shot diagonally, and the vector is not normalized.
            return new Vector3(Direction.x + angle, Direction.y, Direction.z + angle);
        }
    }
}
