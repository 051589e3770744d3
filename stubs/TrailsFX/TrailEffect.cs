// Stand-in for Trails FX's TrailEffect component: trails are not drawn here, so clearing and camera changes do nothing.
using UnityEngine;

namespace TrailsFX
{
    public class TrailEffect : MonoBehaviour
    {
        public void Clear()
        {
        }

        public void SetCamera(Camera camera)
        {
        }
    }
}
