/*
 * Fires one shot per attack point, aimed at a spot 2 units above the target, and posts one Shoot
 * message per point through a single reused message object. SetAttackParameters seeds Direction
 * from the first attack point, and that heading is kept when Attack gets no target.
 */
using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class CloseCombatWeapon : BaseWeapon
    {
        private EG_MessageShoot message = new EG_MessageShoot();

        public CloseCombatWeapon() : base() { }

        public CloseCombatWeapon(CloseCombatWeapon data) : base(data)
        {
            message = data.message;
        }

        public override BaseWeapon Clone()
        {
            return new CloseCombatWeapon(this);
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

            // Index 0 is read directly, so at least one attack point is required.
            Direction = WeaponGO.GetAttackPoints[0].forward;
        }

        public override void SetDirection(Vector3 newDirection)
        {
            base.SetDirection(newDirection);
        }

        public override bool Attack(Camera camera, Transform objToAvoid = null, Transform target = null)
        {
            isAttacking = true;

            //Send Message
            for (int i = 0; i < WeaponGO.GetAttackPoints.Length; i++)
            {
                WeaponGO.Attack();

                if (target != null)
                {
                    // E.g. a target at (0,0,4) and an attack point at (0,2,0) give a normalised
                    // direction of (0,0,1). Each point gets its own direction before its message
                    // is posted.
                    Vector3 dir = (new Vector3(target.position.x, target.position.y + 2.0f, target.position.z) - WeaponGO.GetAttackPoints[i].position).normalized;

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
