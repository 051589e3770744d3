/*
 * Holds the state that every weapon shares: ammo packs with a selected slot, the WeaponStats that
 * gate timing and upgrades, the WeaponGameobject that shows the weapon, and the aim direction.
 * Set-up runs in this order: InitCoreData (stats, first pack, then a restart), then SetWeaponGO,
 * then InitWeaponSettings, which initialises the visuals and calls the subclass Init. Ammo
 * queries, reloads and damage all go through the pack at CurrentPackSlot, so they need at least
 * one pack. Subclasses supply Attack and Clone and may override direction handling.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace welvalin.welvalin.game
{
    [Serializable]
    public abstract class BaseWeapon
    {
        protected uint characterId;
        /// <summary>
        /// Slot 0 holds the pack from InitCoreData, and AddAmmoPack appends any later packs. The
        /// capacity of 3 matches the cap in UnlockAmmoSlot, but the list itself has no limit.
        /// </summary>
        [SerializeField] protected List<AmmoPack> ammoPacks = new List<AmmoPack>(3);

        protected bool isAttacking;

        protected ITarget Target;

        protected Transform characterTransform;

        public GameEnums.GroupTypes Group { get; private set; }
        public WeaponStats WeaponStats { get; private set; }
        public  WeaponGameobject WeaponGO { get; protected set; }

        public Vector3 Direction { get; protected set; }
        public string WeaponName { get; protected set; }

        public uint GetCharacterId { get { return characterId; } }
        public List<AmmoPack> AmmoPacks { get { return ammoPacks; } }

        public abstract void Init(uint characterUniqueId);

        public int CurrentPackSlot { get; private set; }
        public int TotalSlots { get; private set; }
        public int Cost { get; private set; }
        public int UpdateCost { get; private set; }

        public float ShakeAmount { get; private set; }
        public float ShakeDuration { get; private set; }
        public float DecreaseShakeFactor { get; private set; }

        protected BaseWeapon()
        {

        }

        /// <summary>
        /// Ammo packs and WeaponStats are copied into new objects. Target, characterTransform and
        /// WeaponGO are shared references, so a clone drives the same visual object as its source.
        /// </summary>
        protected BaseWeapon(BaseWeapon data)
        {
            characterId = data.characterId;
            isAttacking = data.isAttacking;

            Target = data.Target;

            characterTransform = data.characterTransform;

            Group = data.Group;

            for (int i = 0; i < data.ammoPacks.Count; i++)
            {
                ammoPacks.Add(new AmmoPack(data.ammoPacks[i]));
            }

            WeaponGO = data.WeaponGO;

            WeaponStats = data.WeaponStats.Clone();

            Direction = data.Direction;
            WeaponName = data.WeaponName;

            CurrentPackSlot = data.CurrentPackSlot;
            TotalSlots = data.TotalSlots;

            Cost = data.Cost;
            UpdateCost = data.UpdateCost;

            ShakeAmount = data.ShakeAmount;
            ShakeDuration = data.ShakeDuration;
            DecreaseShakeFactor = data.DecreaseShakeFactor;
        }

        /// <summary>
        /// The base returns null; each concrete weapon overrides this with its copy constructor.
        /// </summary>
        public virtual BaseWeapon Clone()
        {
            return null;
        }

        /// <summary>
        /// Appends the pack instead of replacing the list, so calling this twice leaves two packs.
        /// WeaponStats must be built before RestartWeapon, because RestartWeapon resets its timers.
        /// </summary>
        public void InitCoreData(WeaponParsedJsonData data, AmmoPack datapack)
        {
            ammoPacks.Add(datapack);
            CurrentPackSlot = 0;
            TotalSlots = 0;

            Cost = data.Cost;
            UpdateCost = data.UpdateCost;

            WeaponName = data.WeaponName;

            ShakeAmount = data.ShakeAmount;
            ShakeDuration = data.ShakeDuration;
            DecreaseShakeFactor = data.DecreaseShakeFactor;

            // List order becomes the stat index that WeaponStats.UpdateWeapon uses to pick a level
            // (0, 1, 2).
            List<LevelsAttribute> newLevels = new List<LevelsAttribute>(5);
            for (int i = 0; i < data.UpdateLevels.Count; i++)
            {
                newLevels.Add(new LevelsAttribute(data.UpdateLevels[i].IncreaseStep, data.UpdateLevels[i].Value));
            }

            WeaponStats = new WeaponStats(data.NextAttack, data.AttackPower, data.AttackRate, data.MaxUpdates, data.MaxBullets, data.TotalAttackToDo, data.AttackAllAtOnce, data.AngleArcBullet, data.SpreadFactor, data.KnockBackForce, data.IsThrowable, data.PrefabName, newLevels);

            RestartWeapon();
        }

        /// <summary>
        /// Copies the given stats, so later upgrades on this weapon leave the caller's instance
        /// unchanged.
        /// </summary>
        public void SetWeaponStats(WeaponStats newStats)
        {
            WeaponStats = new WeaponStats(newStats);
        }

        /// <summary>
        /// SetWeaponGO must have run first, since WeaponGO.Init is called without a null check.
        /// </summary>
        public void InitWeaponSettings(uint characterUniqueId, Transform transformCharacter)
        {
            characterTransform = transformCharacter;

            WeaponGO.Init();

            Init(characterUniqueId);
        }

        public virtual void Destroy()
        {
            Target = null;

            if (WeaponGO != null)
            {
                WeaponGO.Destroy();
            }

            WeaponGO = null;

            // Called without a null check, so WeaponStats must already be set by InitCoreData or
            // by a copy.
            WeaponStats.Destroy();

            ammoPacks.Clear();
            CurrentPackSlot = 0;
        }

        /// <summary>
        /// Walks from the end and removes every index except 0; e.g. three packs lose index 2, then
        /// index 1, leaving the first pack. An empty list stays as it is.
        /// </summary>
        public void RemoveAllAmmoPacks()
        {
            for (int i = ammoPacks.Count - 1; i > -1; i--)
            {
                if (i != 0)
                    ammoPacks.RemoveAt(i);
            }

            CurrentPackSlot = 0;
        }

        /// <summary>
        /// An existing slot is topped up by the new pack's initial bullets. Any other slot number
        /// appends a clone capped at MaxBullets to the end of the list, so slot 5 with two packs
        /// lands at index 2.
        /// </summary>
        public void AddAmmoPack(AmmoPack data, int slot)
        {
            if(slot < ammoPacks.Count)
            {
                ammoPacks[slot].AddPack(data.NumInitialBullets);
            } 
            else
            {
                AmmoPack pack = data.Clone();
                pack.InitWithMax(WeaponStats.MaxBullets);
                ammoPacks.Add(pack);
            }
        }

        /// <summary>
        /// Returns false for a slot past the end; otherwise returns true while the pack's MaxAmmo
        /// is still below its TotalMaxAmmo.
        /// </summary>
        public bool CheckIfCanAddMoreAmmo(int slot)
        {
            bool canAdd = false;


            if (slot < ammoPacks.Count)
            {
                if(ammoPacks[slot].MaxAmmo < ammoPacks[slot].TotalMaxAmmo)
                {
                    canAdd = true;
                }
            }

            return canAdd;
        }

        /// <summary>
        /// The slot argument is not used; the result is true as soon as any pack beyond the first
        /// exists.
        /// </summary>
        public bool CheckFirstAmmoPackAdded(int slot)
        {
            return (ammoPacks.Count > 1);
        }

        /// <summary>
        /// Re-initialises the pack in place from the given data and caps it at MaxBullets; a slot
        /// past the end is ignored.
        /// </summary>
        public void ReplaceAmmoPack(AmmoPack data, int slot)
        {
            if (slot < ammoPacks.Count)
            {
                ammoPacks[slot].Init(data.Data, data.Cost, data.InfiniteAmmo, data.ClassName, data.NameId, data.NumInitialBullets, data.InitialClips, data.TotalMaxAmmo);
                ammoPacks[slot].InitWithMax(WeaponStats.MaxBullets);
            }
        }

        public void SetGroupType(GameEnums.GroupTypes group)
        {
            Group = group;
        }

        /// <summary>
        /// Each child of visuals contributes its WeaponVisualEffect, in child order, and the array
        /// is appended to the effects already on the object. A child without the component adds a
        /// null entry.
        /// </summary>
        public void SetWeaponGO(GameObject weaponGO, Transform visuals)
        {
            WeaponGO = weaponGO.GetComponent<WeaponGameobject>();

            if(visuals != null)
            {
                if (visuals.childCount > 0)
                {
                    WeaponVisualEffect[] effect = new WeaponVisualEffect[visuals.childCount];
                    for (int i = 0; i < visuals.childCount; i++)
                    {
                        effect[i] = visuals.GetChild(i).GetComponent<WeaponVisualEffect>();
                    }

                    WeaponGO.SetVisualEffects(effect);
                }
            }
        }

        /// <summary>
        /// Clears the timers, target, direction and attack flag, turns off effects, restarts every
        /// pack and selects slot 0.
        /// </summary>
        public void RestartWeapon()
        {
            WeaponStats.ResetData();

            //Restart data
            Target = null;
            Direction = Vector3.zero;
            isAttacking = false;

            if (WeaponGO != null)
            {
                WeaponGO.DisableEffects();
            }

            for (int i = 0; i < ammoPacks.Count; i++)
            {
                ammoPacks[i].Restart();
            }

            CurrentPackSlot = 0;
        }

        public void ShowWeapon(bool isvisible)
        {
            WeaponGO.ShowWeapon(isvisible);
        }

        public bool IsVisible()
        {
            return WeaponGO.IsVisible;
        }

        public bool CheckIfCanChangeAmmoType()
        {
            // True for any count other than one, including an empty list.
            return !(ammoPacks.Count == 1);
        }

        /// <summary>
        /// A direction of 1 steps forward and -1 steps back, both wrapping; with three packs, slot
        /// 2 plus 1 gives 0 and slot 0 minus 1 gives 2. Other values change nothing. Needs at least
        /// one pack, because the forward step divides by the count.
        /// </summary>
        public void ChangeAmmoType(int direction)
        {
            if (direction == 1)
            {
                CurrentPackSlot = (CurrentPackSlot + 1) % ammoPacks.Count;

            }
            else if (direction == -1)
            {
                CurrentPackSlot--;

                if (CurrentPackSlot < 0)
                {
                    CurrentPackSlot = ammoPacks.Count - 1;
                }
            }
        }

        /// <summary>
        /// Increments, then clamps at 3, so a fourth unlock leaves the count at 3.
        /// </summary>
        public void UnlockAmmoSlot()
        {
            TotalSlots++;

            if(TotalSlots > 3)
            {
                TotalSlots = 3;
            }
        }

        public bool CanUpdate(int stat)
        {
            return WeaponStats.CanUpdate(stat);
        }

        /// <summary>
        /// Stat indices run from 0 to 2, matching WeaponStats.CurrentStatsUpdates.
        /// </summary>
        public int GetCurrentUpdate(int stat)
        {
            return WeaponStats.CurrentStatsUpdates[stat];
        }

        public void UpdateWeapon(int stat)
        {
            WeaponStats.UpdateWeapon(stat);
        }

        public void DecreaseAmmo()
        {
            ammoPacks[CurrentPackSlot].DecreaseAmmo();
        }

        public void ResetNextAttackTime()
        {
            WeaponStats.ResetNextTimeForAttack();
        }

        public int GetDamage()
        {
            return ammoPacks[CurrentPackSlot].Data.Damage;
        }

        public float GetRadius()
        {
            return ammoPacks[CurrentPackSlot].Data.RadiusCollision;
        }

        /// <summary>
        /// Both branches return CurrentAmmo &gt; 0, so InfiniteAmmo does not change the result
        /// here.
        /// </summary>
        public bool CheckAmmo()
        {
            if (ammoPacks[CurrentPackSlot].InfiniteAmmo)
            {
                if (ammoPacks[CurrentPackSlot].CurrentAmmo > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return ammoPacks[CurrentPackSlot].CurrentAmmo > 0;
            }
        }

        public bool CheckIfIsThrowable()
        {
            return WeaponStats.IsThrowable;
        }

        public bool CheckIfIsAttacking()
        {
            return isAttacking;
        }

        public bool CheckIfTimePassedForAttack()
        {
            return WeaponStats.CheckElapsedTimeForAttack();
        }

        public bool CheckIfTimePassedForNextAttack()
        {
            return WeaponStats.CheckElapsedTimeForNextAttack();
        }

        public abstract bool Attack(Camera camera, Transform objToAvoid = null, Transform target = null);

        public virtual void StopAttack()
        {
        }

        public virtual void SetAttackParameters()
        {

        }

        /// <summary>
        /// The base just stores the value; BarrelWeapon replaces it with a jittered direction.
        /// </summary>
        public virtual void SetDirection(Vector3 newDirection)
        {
            Direction = newDirection;
        }

        /// <summary>
        /// CanReload(false) is the normal check; CanReload(true) is the forced check used by
        /// CanForceReload.
        /// </summary>
        public bool CanReload()
        {
            return ammoPacks[CurrentPackSlot].CanReload(false);
        }

        public bool CanForceReload()
        {
            return ammoPacks[CurrentPackSlot].CanReload(true);
        }

        public void Reload()
        {
            ammoPacks[CurrentPackSlot].Reload();
        }

        /// <summary>
        /// Makes the same Reload call as Reload; forced and normal reloads differ only in which
        /// check the caller runs first.
        /// </summary>
        public void ForceReload()
        {
            ammoPacks[CurrentPackSlot].Reload();
        }
    }
}
