/*
 * Fires one shot per attack point, aiming each at a spot 0.8 units above the target's position,
 * and posts one Shoot message per point through a single reused message object. Without a target,
 * the shots keep whatever Direction already holds.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class Boss3_Weapon : BaseWeapon
    {
        private EG_MessageShoot message = new EG_MessageShoot();

        public Boss3_Weapon() : base() { }

        public Boss3_Weapon(Boss3_Weapon data) : base(data)
        {
            message = data.message;
        }

        public override BaseWeapon Clone()
        {
            return new Boss3_Weapon(this);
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

            for (int i = 0; i < WeaponGO.GetAttackPoints.Length; i++)
            {
                //Send Message
                WeaponGO.Attack();

                // With no target, Direction is left unchanged. This class does not seed it from an
                // attack point, so after RestartWeapon it stays zero.
                if (target != null)
                {
                    // Normalised vector from this attack point to the raised target spot; e.g. a
                    // target at (0,0,5) and a point at (0,0.8,0) give (0,0,1).
                    Vector3 dir = (new Vector3(target.position.x, target.position.y + 0.8f, target.position.z) - WeaponGO.GetAttackPoints[i].position).normalized;

                    SetDirection(dir);
                }

                message.SetData(GetCharacterId, i, objToAvoid, this, camera, AmmoPacks[CurrentPackSlot].Data.TypeBullet, Group);
                EG_MessagesController<EG_MessageShoot>.Post((int)GameEnums.MessageTypes.Shoot, message);
            }

            return true;
        }

        public override void StopAttack()
        {
            isAttacking = false;
        }
    }
}
