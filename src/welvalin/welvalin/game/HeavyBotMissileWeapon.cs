using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    ///-<summary>
    /// Controls the flow of the heavy bot weapon
    ///-</summary>
    [Serializable]
    public class HeavyBotMissileWeapon : BaseWeapon
    {
        /// <summary>
        /// One message object is reused for every shot, and clones share it.
        /// </summary>
        private EG_MessageShoot message = new EG_MessageShoot();

        //Constructor with default class parameters
        public HeavyBotMissileWeapon() : base()
        {

        }
        //Constructor with parameters
        public HeavyBotMissileWeapon(HeavyBotMissileWeapon data) : base(data)
        {
            message = data.message;
        }

        //Clone the actual object
        public override BaseWeapon Clone()
        {
            return new HeavyBotMissileWeapon(this);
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
            // The argument is discarded; the spread is applied to the Direction field set by the
            // caller.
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
                // Setting Direction first is what makes the spread start from this attack point's
                // forward.
                Direction = WeaponGO.GetAttackPoints[i].forward;
                SetDirection(WeaponGO.GetAttackPoints[i].forward);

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
            // The weapon object is hidden when the attack stops, and nothing shown here makes it
            // visible again.
            WeaponGO.ShowWeapon(false);
        }

        /// <summary>
        /// Get the direction of the shoot
        /// </summary>
        /// <returns>The vector with the direction</returns>
        private Vector3 GetDirection()
        {
            // The offset is drawn from [-SpreadFactor, SpreadFactor] and added to both x and z.
            float angle = UnityEngine.Random.Range(-WeaponStats.SpreadFactor, WeaponStats.SpreadFactor);
            // A SpreadFactor of 0.1 can give forward (0,0,1) as (0.1,0,1.1) at most; the vector is
            // not renormalized.
            return new Vector3(Direction.x + angle, Direction.y, Direction.z + angle);
        }
    }
}
