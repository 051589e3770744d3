// Stand-in for Path Creator's PathCreator component: a polyline through its local-space waypoints, as a VertexPath in world space.
using UnityEngine;

namespace PathCreation
{
    public class PathCreator : MonoBehaviour
    {
        public Vector3[] waypoints = new Vector3[0];

        private VertexPath vertexPath;

        public VertexPath path
        {
            get
            {
                if (vertexPath == null)
                {
                    Vector3[] world = new Vector3[waypoints.Length];
                    for (int i = 0; i < waypoints.Length; i++)
                        world[i] = transform.TransformPoint(waypoints[i]);
                    vertexPath = new VertexPath(world);
                }
                return vertexPath;
            }
        }
    }
}
