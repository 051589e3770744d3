/*
 * Point obstacle: Solver measures from the agent to this component's own transform position and
 * ignores the end markers. The distance is squared, so (3,4,0) away gives 25.
 */
namespace welvalin.AI
{
    using UnityEngine;

    public class ObstacleAI_Point : ObstacleAI 
    {
        public override void Solver(Vector3 position, ref Vector3 toOther, ref Vector3 dir2other, ref float dist2other)
        {
            toOther = transform.position - position;

            dir2other = toOther.normalized;

            dist2other = toOther.sqrMagnitude;
        }
    }
}
