/*
 * Aims each attack point's shot at a spot 0.8 units above the target and posts one Shoot message
 * per point through a single reused message object. SetAttackParameters seeds Direction from the
 * first attack point, and that heading stays in use when no target is given.
 */
using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class DefaultAimedWeapon : BaseWeapon
    {
        private EG_MessageShoot message = new EG_MessageShoot();

        public DefaultAimedWeapon() : base() { }

        public DefaultAimedWeapon(DefaultAimedWeapon data) : base(data) 
        {
            message = data.message;
        }

        public override BaseWeapon Clone()
        {
            return new DefaultAimedWeapon(this);
        }

        public override  void Destroy()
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

            // Reads index 0 directly, so at least one attack point is required.
            Direction = WeaponGO.GetAttackPoints[0].forward;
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
                    // The 0.8 lift is added to the target's y before the point's position is
                    // subtracted; e.g. a target at (3,0,0) and a point at (0,0.8,0) give (1,0,0).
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
