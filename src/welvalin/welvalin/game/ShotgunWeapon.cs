using welvalin.welvalin.data;
using System;
using UnityEngine;

namespace welvalin.welvalin.game
{

    /// <summary>
    /// Controls the flow of the shotgun weapon
    /// </summary>
    [Serializable]
    public class ShotgunWeapon : BaseWeapon
    {
        /// <summary>
        /// One message object is reused for every shot, and clones share it.
        /// </summary>
        private EG_MessageShoot message = new EG_MessageShoot();
        /// <summary>
        /// This holds the first attack point's local rotation, so each volley can reset the arc.
        /// </summary>
        private Quaternion initialRotation = Quaternion.identity;
        /// <summary>
        /// This is the yaw step per shot in degrees, copied from AngleArcBullet in Init.
        /// </summary>
        private float modifiedAngle;

        //Constructor with default class parameters
        public ShotgunWeapon() : base()
        {
        }
        //Constructor with parameters
        public ShotgunWeapon(ShotgunWeapon data) : base(data)
        {
            message = data.message;
            // initialRotation is not copied, so a clone keeps identity until Init runs.
            modifiedAngle = data.modifiedAngle;
        }

        //Clone the actual object
        public override BaseWeapon Clone()
        {
            return new ShotgunWeapon(this);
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
            // At least one attack point is needed, and its rotation is recorded at Init time.
            initialRotation = WeaponGO.GetAttackPoints[0].localRotation;
            // Init must run before any attack, or the step stays at 0 and the arc never sweeps.
            modifiedAngle = WeaponStats.AngleArcBullet;
        }

        /// <summary>
        /// Set the attack parameters of the current weapon
        /// </summary>
        public override void SetAttackParameters()
        {
            base.SetAttackParameters();
            // Resetting first keeps the rotations from piling up across volleys.
            WeaponGO.GetAttackPoints[0].localRotation = initialRotation;
            Direction = WeaponGO.GetAttackPoints[0].forward;
            // The point is turned to the left edge of the arc. With SpreadFactor 20 it starts at
            // -20 degrees of yaw.
            WeaponGO.GetAttackPoints[0].Rotate(new Vector3(0, -WeaponStats.SpreadFactor, 0));
            // This overwrites the Direction set two lines above, so the character's forward wins.
            Direction = characterTransform.forward;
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

            // The attack effect plays once per attack point, but only one shot is posted below.
            for(int i=0; i < WeaponGO.GetAttackPoints.Length; i++)
            {
                WeaponGO.Attack();   
            }

            // Each call turns the point by modifiedAngle, so repeated Attacks sweep across the
            // arc. From -20 with a step of 10, the shots land at -10, 0, 10 and so on.
            SetDirection(GetDirection());
            // Only attack point 0 is used for the shot.
            message.SetData(this.GetCharacterId, 0, objToAvoid, this, camera,
                    AmmoPacks[CurrentPackSlot].Data.TypeBullet, Group);
            EG_MessagesController<EG_MessageShoot>.Post((uint)GameEnums.MessageTypes.Shoot, message);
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
            float droop = UnityEngine.Random.Range(-0.04f, 0.04f);
            float droop2 = UnityEngine.Random.Range(-0.02f, 0.02f);
            // The rotation is in world space and stays on the transform, carrying over into the
            // next call until SetAttackParameters resets it.
            WeaponGO.GetAttackPoints[0].Rotate(0, modifiedAngle, 0, Space.World);
            // Small random jitter goes on x and z, and y is lowered by 0.14 to angle the shot
            // downward. The result is not normalized.
            return new Vector3(WeaponGO.GetAttackPoints[0].forward.x + droop,
                WeaponGO.GetAttackPoints[0].forward.y-0.14f, WeaponGO.GetAttackPoints[0].forward.z + droop2);
        }
    }
}
