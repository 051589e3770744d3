namespace welvalin.AI
{
    using UnityEngine;
    public class ObstacleAI_Sphere : ObstacleAI
    {
        public override void Solver(Vector3 position, ref Vector3 toOther, ref Vector3 dir2other, ref float dist2other)
        {
            // Direction is taken from the position toward the centre.
            Vector3 fwd = transform.position - position;
            dir2other = fwd.normalized;
            // The surface point sits half the radius in from the centre toward the agent.
            fwd = transform.position - (fwd.normalized) * (GetRadius * 0.5f);

            // This points from the agent to the surface point, along dir2other.
            // Example: agent at x=0, centre at x=10, radius 4 gives a point at 8, toOther = 8 and
            // dist2other = 64.
            toOther = fwd - position;

            dist2other = toOther.sqrMagnitude;
        }
    }
}
