/*
 * Names one EnemyId for a sender. It is filled through SetData after the parameterless
 * constructor, which zeroes the id.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageRemoveEnemyFromScene : EG_Message
    {
        public uint EnemyId { get; private set; }
    
        public EG_MessageRemoveEnemyFromScene() : base()
        {
            IsLocal = true;
            SenderId = 0;
            EnemyId = 0;
        }
        
        /// <summary>
        /// EnemyId keeps the uint default of 0 until SetData runs.
        /// </summary>
        public EG_MessageRemoveEnemyFromScene(uint id) : base(id)
        {
        }
        
        public void SetData(uint senderId, uint enemyId)
        {
            IsLocal = true;
            SenderId = senderId;
            EnemyId = enemyId;
        }
    }
}
