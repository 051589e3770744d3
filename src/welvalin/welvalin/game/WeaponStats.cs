/*
 * Holds a weapon's tuning values, its per-stat upgrade counters and two cooldown timers driven by
 * UnityEngine.Time.time. CheckElapsedTimeForAttack gates shots by AttackRate, and
 * CheckElapsedTimeForNextAttack gates attacks by NextAttack. Each check returns true at most once
 * per interval, because it stamps the current time when it passes. UpdateWeapon raises one of
 * three stats by the step of the matching level entry.
 */
using welvalin.welvalin.data;
using System;
using System.Collections.Generic;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class WeaponStats
    {
        //Current weapon levels
        //0 = fire rate, 1 = attack power, 2 = spread
        public List<int> CurrentStatsUpdates = new List<int>(3);
        /// <summary>
        /// Indexed by stat number, so it needs an entry for every stat passed to UpdateWeapon.
        /// </summary>
        public List<LevelsAttribute> UpdateLevels = new List<LevelsAttribute>(3);

        /// <summary>
        /// elapsedTimeForAttack holds the last measured gap, and nextBulletAttack holds the
        /// Time.time of the last passing shot check.
        /// </summary>
        private float elapsedTimeForAttack;
        private float nextBulletAttack;

        /// <summary>
        /// The same pair for the NextAttack gate; the lower-case nextAttack field is a time stamp,
        /// unlike the NextAttack interval property.
        /// </summary>
        private float elapsedTimeForNextAttack;
        private float nextAttack;

        public float NextAttack { get; private set; }
        public float AttackPower { get; private set; }
        public float AttackRate { get; private set; }
        public int MaxUpdates { get; private set; }
        public int MaxBullets { get; private set; }
        public int TotalAttackToDo { get; private set; }
        public bool AttackAllAtOnce { get; private set; }
        public float AngleArcBullet { get; private set; }
        public float SpreadFactor { get; private set; }
        public float KnockBackForce { get; private set; }
        public bool IsThrowable { get; private set; }
        public string PrefabName { get; private set; }

        public WeaponStats()
        {

        }

        public WeaponStats(float nextAttack, float attackPower, float fireRate, int maxUpdates, int maxBullets, int totalBulletsToFire, bool fireatOnce, float angleArcBullet, float spreadFactor, float knockBackForce, bool isThrowable, string prefabName, List<LevelsAttribute> updateLevels)
        {
            NextAttack = nextAttack;
            AttackPower = attackPower;
            AttackRate = fireRate;
            MaxUpdates = maxUpdates;
            MaxBullets = maxBullets;
            TotalAttackToDo = totalBulletsToFire;
            AttackAllAtOnce = fireatOnce;
            AngleArcBullet = angleArcBullet;
            SpreadFactor = spreadFactor;
            KnockBackForce = knockBackForce;
            IsThrowable = isThrowable;
            PrefabName = prefabName;

            //Updates
            UpdateLevels = new List<LevelsAttribute>(updateLevels);

            // Three zero counters, one for each stat index from 0 to 2.
            CurrentStatsUpdates = new List<int>(3);

            //Init  Levels
            for (int i = 0; i < 3; i++)
            {
                CurrentStatsUpdates.Add(0);
            }
        }

        public WeaponStats(WeaponStats newData)
        {
            NextAttack = newData.NextAttack;
            AttackPower = newData.AttackPower;
            AttackRate = newData.AttackRate;
            MaxUpdates = newData.MaxUpdates;
            MaxBullets = newData.MaxBullets;
            TotalAttackToDo = newData.TotalAttackToDo;
            AttackAllAtOnce = newData.AttackAllAtOnce;
            AngleArcBullet = newData.AngleArcBullet;
            SpreadFactor = newData.SpreadFactor;
            KnockBackForce = newData.KnockBackForce;
            IsThrowable = newData.IsThrowable;
            PrefabName = newData.PrefabName;

            //Updates
            CurrentStatsUpdates = new List<int>(newData.CurrentStatsUpdates);
            UpdateLevels = new List<LevelsAttribute>(newData.UpdateLevels);

            //Runtime
            elapsedTimeForAttack = newData.elapsedTimeForAttack;
            nextBulletAttack = newData.nextBulletAttack;

            elapsedTimeForNextAttack = newData.elapsedTimeForNextAttack;
            nextAttack = newData.nextAttack;
        }

        public WeaponStats Clone()
        {
            return new WeaponStats(this);
        }

        public void Destroy()
        {

        }

        /// <summary>
        /// Check whether current weapon can be updated
        /// </summary>
        public bool CanUpdate(int statnumber)
        {
            // statnumber must be a valid index into CurrentStatsUpdates, which is 0 to 2 after
            // construction.
            return (CurrentStatsUpdates[statnumber] < MaxUpdates);
        }

        /// <summary>
        /// 0 = NextAttack, 1 = AttackPower, 2 = SpreadFactor 
        /// </summary>
        public void UpdateWeapon(int stat)
        {
            // The prefix ++ writes the incremented value into the list and yields it, so for
            // counters up to 99 the assignment stores that same value.
            CurrentStatsUpdates[stat] = CurrentStatsUpdates[stat] <= 99 ? ++CurrentStatsUpdates[stat] : 99;

            switch (stat)
            {
                // When NextAttack is 0, the step goes to AttackRate instead; e.g. NextAttack 0,
                // AttackRate 0.5 and a step of 0.1 give AttackRate 0.6.
                case 0: { if (NextAttack != 0) NextAttack += UpdateLevels[stat].IncreaseStep; else AttackRate += UpdateLevels[stat].IncreaseStep; } break;
                // The step is read as a percentage: a step of 10 adds 0.1 to AttackPower.
                case 1: { AttackPower += UpdateLevels[stat].IncreaseStep / 100.0f; } break;
                case 2: { SpreadFactor += UpdateLevels[stat].IncreaseStep; } break;
            }
        }

        public bool CheckElapsedTimeForAttack()
        {
            // E.g. with AttackRate 0.2 and a last stamp of 3.0, a check at 3.15 measures a gap of
            // 0.15 and returns false, while a check at 3.25 returns true and stamps 3.25. After
            // ResetData the stamp is 0, so the first check passes once Time.time reaches
            // AttackRate.
            elapsedTimeForAttack = UnityEngine.Time.time - nextBulletAttack;

            if (elapsedTimeForAttack >= AttackRate)
            {
                nextBulletAttack = UnityEngine.Time.time;
                return true;
            }

            return false;
        }

        public bool CheckElapsedTimeForNextAttack()
        {
            elapsedTimeForNextAttack = UnityEngine.Time.time - nextAttack;

            if (elapsedTimeForNextAttack >= NextAttack)
            {
                nextAttack = UnityEngine.Time.time;
                return true;
            }

            return false;
        }

        public void ResetNextTimeForAttack()
        {
            // Stamps the current time, so the next CheckElapsedTimeForNextAttack waits the full
            // NextAttack interval.
            nextAttack = UnityEngine.Time.time;
        }

        public void ResetData()
        {
            elapsedTimeForAttack = 0.0f;
            nextBulletAttack = 0.0f;

            elapsedTimeForNextAttack = 0.0f;
            nextAttack = 0.0f;
        }
    }
}
