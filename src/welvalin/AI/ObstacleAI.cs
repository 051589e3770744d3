/*
 * Base component for obstacles that agents steer around, holding a repulsion strength, a radius,
 * two end markers and an id. Subclasses override Solver to report the vector, direction and
 * squared distance from a position to the obstacle; the base Solver leaves all three ref values
 * unchanged.
 */
using UnityEngine;

namespace welvalin.AI
{
    public abstract class ObstacleAI : MonoBehaviour
    {
        [SerializeField]
        private float repulsion = 1;
        [HideInInspector]
        public float radius = 1;
        
        // Transforms to act as start & end markers for the journey.
        [HideInInspector]
        public Transform pointA;
        [HideInInspector]
        public Transform pointB;

        private uint id;
        [SerializeField]
        private ObstacleTypeAI obstacleType;

        public Transform GetPointA
        {
            get { return pointA; }
        }

        public Transform   GetPointB
        {
            get { return pointB; }
        }

        public float GetRepulsion
        {
            get { return repulsion; }
        }

        public ObstacleTypeAI GetObstacleType
        {
            get { return obstacleType; }
        }

        public float GetRadius
        {
            get { return radius; }
        }

        public uint IGetId
        {
            get { return id;}
        }

        /// <summary>
        /// Until this runs, the id read through IGetId is 0.
        /// </summary>
        public void Init(uint id)
        {
            this.id = id;
        }

        public virtual void Solver(Vector3 position, ref Vector3 toOther, ref Vector3 dir2other, ref float dist2other)
        {
        }
    } 
}
