/*
 * Fires one shot from each attack point along that point's forward vector, ignoring any target,
 * and posts one Shoot message per point through a single reused message object. Stopping the
 * attack also hides the weapon object, which turns off its effects.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using System;
using UnityEngine;
namespace welvalin.welvalin.game
{
    [Serializable]
    public class Boss3LaserWeapon : BaseWeapon
    {
        private EG_MessageShoot message = new EG_MessageShoot();

        public Boss3LaserWeapon() : base() { }

        public Boss3LaserWeapon(Boss3LaserWeapon data) : base(data)
        {
            message = data.message;
        }

        public override BaseWeapon Clone()
        {
            return new Boss3LaserWeapon(this);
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

        public override bool Attack(Camera camera, Transform objToAvoid = null, Transform target = null)
        {
            isAttacking = true;
            
            //Send Message
            for (int i = 0; i < WeaponGO.GetAttackPoints.Length; i++)
            {
                WeaponGO.Attack();
                // Direction is set here and again through SetDirection; with the base
                // implementation both store the same forward vector.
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
            // ShowWeapon(false) disables every effect before the GameObject is deactivated.
            WeaponGO.ShowWeapon(false);
        }
    }
}
