using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    ///-<summary>
    /// Controls the flow of the spidertank weapon
    ///-</summary>
    [Serializable]
    public class SpiderTankLaserWeapon : BaseWeapon
    {
        /// <summary>
        /// One message object is reused for every shot, and clones share it.
        /// </summary>
        private EG_MessageShoot message = new EG_MessageShoot();

        //Constructor with default class parameters
        public SpiderTankLaserWeapon() : base()
        {

        }
        //Constructor with parameters
        public SpiderTankLaserWeapon(SpiderTankLaserWeapon data) : base(data)
        {
            message = data.message;
        }

        //Clone the actual object
        public override BaseWeapon Clone()
        {
            return new SpiderTankLaserWeapon(this);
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
                // Each point fires along its own forward, with no spread.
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
            // Stopping hides the weapon object.
            WeaponGO.ShowWeapon(false);
        }
    }
}
