/*
 * Holds the tunable numbers of one bullet type: speed, damage, lifetime, collision radius, impact
 * force, gravity, thickness and layer mask. Init sets them all and records the starting damage and
 * mask as defaults. SetLayermask, UpdateDamage and ChangeLifeTime then change the current values,
 * and RestoreDefaultLayerMask and ResetDamage return to the recorded defaults. Clone and the copy
 * constructor copy each member. Because Modifier is a reference type, a clone shares the same
 * Modifier object as its source.
 */
using UnityEngine;
using System;
using welvalin.welvalin.parsedata;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// Stores data for bullets.
    /// </summary>
    [Serializable]
    public class AmmoData
    {
        public Modifier Modifier;
        public AtlasData Atlas;
        public PhysicalData Physical;
        public GameEnums.BulletNameType Id = GameEnums.BulletNameType.Atlas;
        public GameEnums.TypeMovementBullet TypeBullet = GameEnums.TypeMovementBullet.Straight;

        /// <summary>
        /// Most values have private setters, so outside code changes them only through Init and the
        /// mutator methods below.
        /// </summary>
        public float EffectSpeed { get; private set; } = 0F;
        public float DirectionEffectSpeed { get; private set; } = 0F;
        public float Speed { get; private set; } = 0F;
        public int Damage { get; private set; } = 0;
        public int InitialDamage { get; private set; } = 0;

        /// <summary>
        /// Plain backing field, so ChangeLifeTime can add to it while readers see only the Lifetime
        /// getter.
        /// </summary>
        float lifetime = 0F;
        public float Lifetime => this.lifetime;
        public float ImpactForce { get; private set; } = 0F;
        public float RadiusCollision { get; private set; } = 0F;
        public float Gravity { get; private set; } = 0F;
        public float Thickness { get; private set; } = 0F;
        /// <summary>
        /// Both masks start as every layer until Init supplies a real mask.
        /// </summary>
        public LayerMask LayerMaskValue { get; private set; } = (LayerMask) Physics.AllLayers;
        public LayerMask DefaultLayerMaskValue { get; private set; } = (LayerMask)Physics.AllLayers;

        public AmmoData()
        {

        }

        /// <summary>
        /// Member-by-member copy. Modifier is copied by reference, so UpdateDamage on the copy also
        /// changes the source's Modifier.
        /// </summary>
        public AmmoData(AmmoData newData)
        {
            this.Modifier = newData.Modifier;
            this.Atlas = newData.Atlas;
            this.Physical = newData.Physical;
            this.Id = newData.Id;
            this.Speed = newData.Speed;
            this.Damage = newData.Damage;
            this.lifetime = newData.Lifetime;
            this.TypeBullet = newData.TypeBullet;
            this.EffectSpeed = newData.EffectSpeed;
            this.Gravity = newData.Gravity;
            this.Thickness = newData.Thickness;
            this.ImpactForce = newData.ImpactForce;
            this.DirectionEffectSpeed = newData.DirectionEffectSpeed;
            this.LayerMaskValue = newData.LayerMaskValue;
            this.RadiusCollision = newData.RadiusCollision;
            this.DefaultLayerMaskValue = newData.DefaultLayerMaskValue;
            this.InitialDamage = newData.InitialDamage;
        }

        /// <summary>
        /// Return a clone of this data.
        /// </summary>
        public AmmoData Clone()
        {
            return new AmmoData(this);
        }

        /// <summary>
        /// Initialize this class atributtes.
        /// </summary>
        public void Init(AtlasData atlas, PhysicalData physical, Modifier modifier, GameEnums.BulletNameType id, float speed, int damage, float lifetime, float radiusCollision, float impactForce, float effectSpeed, float directionEffectSpeed, float gravity, float thickness, GameEnums.TypeMovementBullet typeBullet, LayerMask mask)
        {
            this.Id = id;
            this.Atlas = atlas;
            this.Physical = physical;
            this.Speed = speed;
            this.Damage = damage;
            // The starting damage is remembered here so that ResetDamage can undo later
            // UpdateDamage calls.
            this.InitialDamage = damage;
            this.RadiusCollision = radiusCollision;
            this.ImpactForce = impactForce;
            this.lifetime = lifetime;
            this.EffectSpeed = effectSpeed;
            this.DirectionEffectSpeed = directionEffectSpeed;
            this.Gravity = gravity;
            this.Thickness = thickness;
            this.LayerMaskValue = mask;
            this.TypeBullet = typeBullet;
            // The mask passed to Init is stored twice: once as the current mask and once as the
            // default that RestoreDefaultLayerMask returns to.
            this.DefaultLayerMaskValue = mask;
            this.Modifier = modifier;
        }

        /// <summary>
        /// Sets the collision layermask for bullets.
        /// </summary>
        public void SetLayermask(LayerMask mask)
        {
            // Changes only the current mask. DefaultLayerMaskValue is left as Init set it.
            this.LayerMaskValue = mask;
        }

        /// <summary>
        /// Sets the default layermask for bullets.
        /// </summary>
        public void RestoreDefaultLayerMask()
        {
            this.LayerMaskValue = this.DefaultLayerMaskValue;
        }

        /// <summary>
        /// Reset damage of this data.
        /// </summary>
        public void ResetDamage()
        {
            this.Damage = this.InitialDamage;
        }

        /// <summary>
        /// Update damage and the overrided modifier value.
        /// </summary>
        public void UpdateDamage(int newDamage, float valueModifier)
        {
            // The new damage replaces the old one directly; valueModifier scales only the
            // Modifier.
            this.Damage = newDamage;

            if(this.Modifier != null)
            {
                // GetData.Value is read after Reset, so the product uses the post-reset value. For
                // example, a post-reset 10 with a factor of 1.5 overwrites the data with 15. A
                // null Modifier leaves only the damage changed.
                this.Modifier.Reset();
                this.Modifier.OverwriteData(this.Modifier.GetData.Value * valueModifier);
            }
        }

        public void ChangeLifeTime(float value)
        {
            // Adds to the current lifetime rather than replacing it, and no limit is applied, so a
            // negative value shortens it. A later Init replaces the total.
            this.lifetime += value;
        }
    }
}
