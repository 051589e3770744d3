/*
 * Fires a spread shot. For each attack point of its WeaponGameobject it triggers the visuals and
 * sounds, takes that point's forward vector as Direction, jitters it by a random amount within
 * ±SpreadFactor, and posts one Shoot message. The same message object is reused for every post,
 * and copies made by Clone share it with the source.
 */
using UnityEngine;
using welvalin.welvalin.data;
using System;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class BarrelWeapon : BaseWeapon
    {
        private EG_MessageShoot message = new EG_MessageShoot();

        public BarrelWeapon() : base() { }

        public BarrelWeapon(BarrelWeapon data) : base(data)
        {
            message = data.message;
        }

        public override BaseWeapon Clone()
        {
            return new BarrelWeapon(this);
        }

        public override void Destroy()
        {
            message = null;
            base.Destroy();
        }

        public override void Init(uint characterUniqueId)
        {
            characterId = characterUniqueId;
        }

        public override void SetAttackParameters()
        {
            base.SetAttackParameters();
        }

        /// <summary>
        /// The argument is ignored. The stored value is GetDirection's jittered version of the
        /// current Direction, so Direction must already hold the new heading before this runs.
        /// </summary>
        public override void SetDirection(Vector3 newDirection)
        {
            base.SetDirection(GetDirection());
        }

        public override bool Attack(Camera camera, Transform objToAvoid = null, Transform target = null)
        {
            isAttacking = true;

            //Send Message
            for (int i = 0; i < WeaponGO.GetAttackPoints.Length; i++)
            {
                //Barrel uses just the rot value
                WeaponGO.Attack();
                // Assigned before SetDirection because GetDirection reads Direction; without this
                // step the jitter would be applied to the previous shot's heading.
                Direction = WeaponGO.GetAttackPoints[i].forward;
                SetDirection(WeaponGO.GetAttackPoints[i].forward);
                
                message.SetData(GetCharacterId, i, objToAvoid, this, camera, AmmoPacks[CurrentPackSlot].Data.TypeBullet, Group);
                EG_MessagesController<EG_MessageShoot>.Post((int)GameEnums.MessageTypes.Shoot, message);
            }


            return true;
        }

        public override void StopAttack()
        {
            isAttacking = false;
        }

        private Vector3 GetDirection()
        {
            float facRandom = UnityEngine.Random.Range(-WeaponStats.SpreadFactor, WeaponStats.SpreadFactor);
            // One random draw is added to both x and z while y is left alone, and the result is
            // not renormalised; e.g. forward (0,0,1) with a draw of 0.1 becomes (0.1,0,1.1).
            return new Vector3(Direction.x + facRandom, Direction.y, Direction.z + facRandom);
        }
    }
}
