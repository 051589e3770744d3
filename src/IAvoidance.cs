/*
 * Gives steering code an agent's avoidance tuning values, its transform and its own ObstacleAI.
 */
using UnityEngine;
using welvalin.AI;

public interface IAvoidance
{
    float AvoidanceDistance { get; set; }
    float AvoidanceAngle { get; set; }
    float AvoidanceStrength { get; set; }
    float AvoidancePower { get; set; }
    float Persistance { get; set; }

    Transform transform { get; }
    ObstacleAI OwnObstacle { get; }
}
