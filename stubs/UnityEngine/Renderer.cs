// Stand-in for Unity's renderers (Renderer, MeshRenderer, SpriteRenderer, LineRenderer, TrailRenderer): state only, nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material shared;
        [NonSerialized] private bool owned;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                shared = value;
                owned = false;
            }
        }

        public Material material
        {
            get
            {
                if (!owned || shared == null)
                {
                    shared = shared == null ? new Material((Shader)null) : new Material(shared) { name = shared.name + " (Instance)" };
                    owned = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                owned = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] points = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// Clear does nothing in this stub, unlike Unity, where it removes every point the trail
        /// has laid down.
        /// </summary>
        public void Clear()
        {
        }
    }
}
