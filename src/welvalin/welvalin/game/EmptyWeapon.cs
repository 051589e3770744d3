using System;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Controls the flow of the empty weapon
    /// </summary>
    [Serializable]
    public class EmptyWeapon : BaseWeapon
    {
        //Constructor with default class parameters
        public EmptyWeapon() : base()
        {
        }
        //Constructor with parameters
        public EmptyWeapon(EmptyWeapon data) : base(data)
        {
        }

        //Clone the actual object
        public override BaseWeapon Clone()
        {
            return new EmptyWeapon(this);
        }

        //Destroy the current object
        public override void Destroy()
        {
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
        /// Set the attack parameters of the current weapon
        /// </summary>
        public override void SetAttackParameters()
        {
            // This needs at least one attack point; with an empty array the index throws.
            base.SetAttackParameters();
            // Direction follows the first attack point, not the character.
            Direction = WeaponGO.GetAttackPoints[0].forward;
        }

        /// <summary>
        /// Attack with the current weapon
        /// </summary>
        /// <param name="camera">The camera reference</param>
        /// <param name="objToAvoid">The object to be avoided when the projectile is shooted</param>
        /// <returns>true if an attack has been performed, otherwise false</returns>
        public override bool Attack(Camera camera, Transform objToAvoid = null, Transform target = null)
        {
            // Nothing is posted and isAttacking is never set, so callers see that no attack took
            // place.
            return false;
        }
    }
}
