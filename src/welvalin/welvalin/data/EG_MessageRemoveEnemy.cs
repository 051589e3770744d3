/*
 * Reports an enemy's removal: the enemy id, the id stored in PlayerWhoKilledThis, a score and a
 * CountThisEnemy flag. The parameterless constructor zeroes every number and sets the flag to
 * false.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageRemoveEnemy : EG_Message
    {
        public uint PlayerWhoKilledThis { get; private set; }
        public uint EnemyId { get; private set; }
        public uint Score { get; private set; }
        public bool CountThisEnemy { get; private set; }

        public EG_MessageRemoveEnemy() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Score = 0;
            EnemyId = 0;
            PlayerWhoKilledThis = 0;
            CountThisEnemy = false;
        }
        
        public EG_MessageRemoveEnemy(uint id) : base(id)
        {
        }

        /// <summary>
        /// The argument order differs from the property order: enemyId comes before
        /// playerWhoKilledThis, then score and the flag. For example, SetData(1, 42, 7, 100, true)
        /// gives EnemyId 42 and PlayerWhoKilledThis 7.
        /// </summary>
        public void SetData(uint senderId, uint enemyId, uint playerWhoKilledThis, uint score, bool countThisEnemy)
        {
            IsLocal = true;
            SenderId = senderId;
            Score = score;
            EnemyId = enemyId;
            PlayerWhoKilledThis = playerWhoKilledThis;
            CountThisEnemy = countThisEnemy;
        }
    }
}
