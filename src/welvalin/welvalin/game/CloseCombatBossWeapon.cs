/*
 * Fires one shot from each attack point along that point's own forward vector, ignoring the target
 * parameter, and posts one Shoot message per point through a single reused message object.
 */
using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class CloseCombatBossWeapon: BaseWeapon
    {
        private EG_MessageShoot message = new EG_MessageShoot();

        public CloseCombatBossWeapon() : base() { }

        public CloseCombatBossWeapon(CloseCombatBossWeapon data) : base(data)
        {
            message = data.message;
        }

        public override BaseWeapon Clone()
        {
            return new CloseCombatBossWeapon(this);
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

            // Seeds Direction from the first attack point, so the object must have at least one
            // attack point.
            Direction = WeaponGO.GetAttackPoints[0].forward;
        }

        public override bool Attack(Camera camera, Transform objToAvoid = null, Transform target = null)
        {
            isAttacking = true;

            //Send Message
            for (int i = 0; i < WeaponGO.GetAttackPoints.Length; i++)
            {
                WeaponGO.Attack();
                // Direction follows each attack point in turn, so after the loop it holds the last
                // point's forward vector.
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
    }
}
