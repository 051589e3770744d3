// Stand-in for Unity's Camera: projection settings kept; world/viewport/screen conversions use plain perspective maths.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// Private here, unlike Unity, so cameras stay perspective.
        /// </summary>
        private bool orthographic { get; set; }
        private float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// Always the whole screen size; Unity uses the camera's pixel rectangle.
        /// </summary>
        private int pixelWidth => Screen.width;
        private int pixelHeight => Screen.height;
        private float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        private float HalfHeightAt(float z)
        {
            return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeightAt(local.z);
            if (h == 0f)
                return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + 0.5f * local.x / (h * aspect), 0.5f + 0.5f * local.y / h, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        private Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
    }
}
