using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    ///-<summary>
    /// Controls the flow of the default weapon
    ///-</summary>
    [Serializable]
    public class DefaultWeapon : BaseWeapon
    {
        /// <summary>
        /// One message object is reused for every shot this weapon fires, so each Post must be
        /// handled before the next SetData overwrites it.
        /// </summary>
        private EG_MessageShoot message = new EG_MessageShoot();

        //Constructor with default class parameters
        public DefaultWeapon() : base()
        {

        }
        //Constructor with parameters
        public DefaultWeapon(DefaultWeapon data) : base(data)
        {
            // The clone shares the source's message object instead of making a new one, so both
            // weapons write into the same instance.
            message = data.message;
        }

        //Clone the actual object
        public override BaseWeapon Clone()
        {
            return new DefaultWeapon(this);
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
        /// Set the directon parameter of the weapon
        /// </summary>
        /// <param name="newDirection">The direction to be set</param>
        public override void SetDirection(Vector3 newDirection)
        {
            // The argument is ignored; the stored Direction gets random spread added and the
            // result is passed on.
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
                // Direction must be set before SetDirection, because GetDirection reads Direction
                // and not the argument.
                Direction = characterTransform.forward;
                SetDirection(characterTransform.forward);
                // Every attack point sends a shot, so two attack points fire two shots per Attack,
                // each with its own spread.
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
            // The same random offset goes on x and z, so the spread shifts along one diagonal.
            // With SpreadFactor 0.1 and forward (0,0,1), a roll of 0.05 gives (0.05,0,1.05), which
            // is not normalized.
            float angle = UnityEngine.Random.Range(-WeaponStats.SpreadFactor, WeaponStats.SpreadFactor);
            return new Vector3(Direction.x + angle, Direction.y, Direction.z + angle);
        }
    }
}
