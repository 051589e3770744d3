/*
 * Line obstacle: Solver measures from the agent to the point Helpers.GetClosestPoint2Line returns
 * for pointA and pointB, as a vector, a unit direction and a squared distance.
 */
namespace welvalin.AI
{
    using UnityEngine;
    public class ObstacleAI_Line : ObstacleAI
    {
        public override void Solver(Vector3 position, ref Vector3 toOther, ref Vector3 dir2other, ref float dist2other)
        {
            Vector3 fwd = Helpers.GetClosestPoint2Line(GetPointA.position, GetPointB.position, ref position);

            toOther = fwd - position;

            dir2other = toOther.normalized;

            dist2other = toOther.sqrMagnitude;
        }
    }
}
