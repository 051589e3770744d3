/*
 * Laser pointer drawn with a two-point line renderer. Awake sets width, material and shadows, and
 * Start merges the inspector layer masks and activates the object. Update then calls Show each
 * frame, which re-casts a ray forward from this transform and runs the line from the pivot to the
 * hit point, or to maximum range when nothing is hit.
 */
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class LaserSight : WeaponVisualEffect
    {
        [SerializeField] private Transform PivotOffsetStart;
        [SerializeField] LayerMask[] LaserCollisionMask;

        [SerializeField] Material LaserMaterial;

        [Header("Raycast Settings")]
        [SerializeField] float LaserMaxDistance = 20f;

        [Header("Laser")]
        [SerializeField] Vector2 LaserWidth = new Vector2(0.05f, 0.05f);

        [SerializeField] LineRenderer line;

        Vector3 destination;
        GameObject go;
        Transform tr;
        RaycastHit hit;
        LayerMask collisionMask;

        void Awake()
        {
            go = gameObject;
            tr = transform;

            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;

            line.startWidth = LaserWidth.x;
            line.endWidth = LaserWidth.y;

            line.material = LaserMaterial;
        }

        void Start()
        {
            for (int i = 0; i < LaserCollisionMask.Length; i++)
            {
                // Each entry's value becomes a layer index by log2, so 1024 gives layer 10. That
                // layer is resolved by name through InspectorStorage and OR-ed into the mask.
                string layerName = LayerMask.LayerToName((int)Mathf.Log(LaserCollisionMask[i].value, 2));
                LayerMask cacheLayer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layerName);

                if (i == 0)
                {
                    collisionMask = cacheLayer;
                }
                else
                {
                    collisionMask |= cacheLayer;
                }
            }

            go.SetActive(true);
        }

        void Update()
        {
            Show();
        }

        public override void EnableEffect()
        {
            Show();
        }

        /// <summary>
        /// Deactivating the object also stops Update, so the line stays hidden until EnableEffect
        /// or Show activates it again.
        /// </summary>
        public override void DisableEffect()
        {
            go.SetActive(false);
        }

        public override void Show()
        {
            if (!go.activeInHierarchy)
            {
                go.SetActive(true);
            }

            if (Physics.Raycast(tr.position, tr.forward, out hit, LaserMaxDistance, collisionMask))
            {
                // Hits closer than 0.1 to the ray origin or to the world origin are discarded, and
                // the line ends one unit ahead instead.
                if (!Helpers.IsVectorApproximately(tr.position, hit.point, 0.1f) &&
                    !Helpers.IsVectorApproximately(hit.point, Vector3.zero, 0.1f))
                {
                    destination = hit.point;
                }
                else
                {
                    destination = tr.position + tr.forward;
                }
            }
            else
            {
                destination = tr.position + (tr.forward * LaserMaxDistance);
            }

            line.SetPosition(0, PivotOffsetStart.position);
            line.SetPosition(1, destination);
        }

        public override void Hide()
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }
    }
}
