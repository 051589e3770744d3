/*
 * Serializable list of obstacle shapes for AI: point, line or sphere.
 */
using System;
using UnityEngine;

namespace welvalin.AI
{
    [Serializable]
    public enum ObstacleTypeAI
    {
        Point, 
        Line,
        Sphere
    }
}
