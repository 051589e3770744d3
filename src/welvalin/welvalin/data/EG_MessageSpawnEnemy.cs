/*
 * Describes an enemy to spawn: its name, position, direction, path id, AI behaviour, response time
 * and two flags. The parameterless constructor fills every field with a placeholder, and SetData
 * replaces every one of them.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageSpawnEnemy : EG_Message
    {
        public string EnemyName { get; private set; }
        public Vector3 Position { get; private set; }
        public Vector3 Direction { get; private set; }
        public int PathId { get; private set; }
        public GameEnums.BehaviourAITypes BehaviourAI { get; private set; }
        public float ResponseTime { get; private set; }
        public bool IsEnabled { get; private set; }
        public bool CountThisEnemy { get; private set; }

        public EG_MessageSpawnEnemy() : base()
        {
            IsLocal = true;
            SenderId = 0;
            EnemyName = string.Empty;
            ResponseTime = 0f;
            Position = Vector3.positiveInfinity;
            Direction = Vector3.zero;
            PathId = -1;
            IsEnabled = false;
            CountThisEnemy = false;
            BehaviourAI = GameEnums.BehaviourAITypes.Max;
        }
        
        /// <summary>
        /// Sets none of the placeholders, so EnemyName is null, Position is zero and BehaviourAI
        /// holds the enum's zero value.
        /// </summary>
        public EG_MessageSpawnEnemy(uint id) : base(id)
        {
        }

        /// <summary>
        /// The defaults of the last three parameters differ from the constructor's placeholders. A
        /// call with only six arguments gives PathId -1 but sets IsEnabled and CountThisEnemy to
        /// true, while the parameterless constructor leaves both false.
        /// </summary>
        public void SetData(uint senderId, string enemyName, GameEnums.BehaviourAITypes behaviour, float responseTime, Vector3 position, Vector3 direction, int pathid = -1, bool isenabled = true, bool countThisEnemy = true)
        {
            IsLocal = true;
            SenderId = senderId;
            EnemyName = enemyName;
            Position = position;
            Direction = direction;
            PathId = pathid;
            ResponseTime = responseTime;
            IsEnabled = isenabled;
            CountThisEnemy = countThisEnemy;
            BehaviourAI = behaviour;
        }
    }
}
