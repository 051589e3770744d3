/*
 * Beam weapon effect that is redrawn every frame. Update calls Show, which activates the object
 * and casts a ray forward from this transform against the merged collision mask. The line
 * renderer, the start and end objects and a scrolling texture then span from the pivot to the hit
 * point or to maximum range. EnableEffect only sets the flag and starts the sound. DisableEffect
 * stops the sound and deactivates the object, which also halts Update.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class LaserParticlesEffect : WeaponVisualEffect
    {
        [SerializeField] private Transform PivotOffsetStart;
        [SerializeField] LayerMask[] LaserCollisionMask;

        [Header("Raycast Settings")]
        [SerializeField] float LaserMaxDistance = 20f;

        [Header("Laser")]
        [SerializeField] LineRenderer line;
        [SerializeField] GameObject beamStart;

        [SerializeField] private float textureScrollSpeed = 8f;
        [SerializeField] private float textureLengthScale = 3f;
        [SerializeField] private GameObject beamEnd;
        [SerializeField] AudioFile sound;

        Vector3 destination;
        GameObject go;
        Transform tr;
        RaycastHit hit;
        LayerMask collisionMask;

        void Awake()
        {
            effectEnabled = false;
            go = gameObject;
            tr = transform;

            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;
        }

        void Start()
        {
            for (int i = 0; i < LaserCollisionMask.Length; i++)
            {
                // Recovers the layer index as log2 of the mask value, so a mask of 256 maps to
                // layer 8. The name is then resolved through InspectorStorage, and the results are
                // OR-ed into one mask.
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
        }

        void Update()
        {
            Show();
        }

        public override void EnableEffect()
        {
            // The guard stops a repeated call from starting the sound again.
            if (effectEnabled)
            {
                return;
            }

            effectEnabled = true;
            
            EG_Singleton<EG_Core>.GetInstance().SetId(sound);
            EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume(), true);
        }

        public override void DisableEffect()
        {
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopSound(sound);
            }
            
            if (go != null)
            {
                go.SetActive(false);
            }
            
            effectEnabled = false;
        }

        public override void Show()
        {
            DoEffect();
        }

        public override void Hide()
        {
            DisableEffect();
        }

        private void DoEffect()
        {
            if (!go.activeInHierarchy)
            {
                go.SetActive(true);
            }

            line.SetPosition(0, PivotOffsetStart.position);
            beamStart.transform.position = PivotOffsetStart.position;

            if (Physics.Raycast(tr.position, tr.forward, out hit, LaserMaxDistance, collisionMask))
            {
                // A hit within 0.15 of the ray origin or of the world origin is treated as
                // unusable, and the beam is drawn one unit ahead instead.
                if (!Helpers.IsVectorApproximately(tr.position, hit.point, 0.15f) &&
                    !Helpers.IsVectorApproximately(hit.point, Vector3.zero, 0.15f))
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
            
            beamEnd.transform.position = destination;	
            // The start and end objects face each other along the beam.
            beamStart.transform.LookAt(beamEnd.transform.position);
            beamEnd.transform.LookAt(beamStart.transform.position);

            line.SetPosition(1, destination);

            float distance = Vector3.Distance(PivotOffsetStart.position, destination);
            // Tiles the texture once per textureLengthScale units; a 12-unit beam with scale 3
            // repeats it 4 times.
            line.sharedMaterial.mainTextureScale = new Vector2(distance / textureLengthScale, 1f);

            // Scrolls by deltaTime * textureScrollSpeed each frame. Because this edits the shared
            // material, every renderer using that material scrolls too.
            line.sharedMaterial.mainTextureOffset -=
                new Vector2(Time.deltaTime * textureScrollSpeed, 0f);
        }
    }
}
