using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    ///-<summary>
    /// Controls the flow of the machingun weapon
    ///-</summary>
    [Serializable]
    public class MachinegunWeapon : BaseWeapon
    {
        /// <summary>
        /// One message object is reused for every shot, and clones share it.
        /// </summary>
        private EG_MessageShoot message = new EG_MessageShoot();

        //Constructor with default class parameters
        public MachinegunWeapon() : base()
        {

        }
        //Constructor with parameters
        public MachinegunWeapon(MachinegunWeapon data) : base(data)
        {
            message = data.message;
        }

        //Clone the actual object
        public override BaseWeapon Clone()
        {
            return new MachinegunWeapon(this);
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
            // Spread is added to the Direction field; the argument is not used.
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
                // Direction must be set first, since GetDirection reads the field.
                Direction = WeaponGO.GetAttackPoints[i].forward;
                SetDirection(WeaponGO.GetAttackPoints[i].forward);
                // One shot per attack point, each with an independent spread roll.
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
            // The offset is drawn from the symmetric range of plus or minus SpreadFactor.
            float angle = UnityEngine.Random.Range(-WeaponStats.SpreadFactor, WeaponStats.SpreadFactor);
            // The same offset goes on x and z. With SpreadFactor 0.1 and forward (1,0,0), the x
            // component ranges from 0.9 to 1.1.
            return new Vector3(Direction.x + angle, Direction.y, Direction.z + angle);
        }
    }
}
