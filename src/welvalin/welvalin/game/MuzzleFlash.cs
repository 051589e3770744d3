/*
 * Brief flash shown for each shot. Show activates the object, turns the optional child 10 degrees
 * about Z, and restarts a timer that calls Hide after hideTime. Start hides the flash at first.
 */
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class MuzzleFlash : WeaponVisualEffect
    {
        [SerializeField] private Transform childToRotate;
        [SerializeField] private float minLife = 0.01f;
        [SerializeField] private float maxLife = 0.02f;

        private float hideTime;
        private GameObject go;
        private uint timerId;

        private void Awake()
        {
            go = gameObject;
            // Chosen once per instance, so every flash from it lasts the same time, between 0.01
            // and 0.02 seconds by default.
            hideTime = Random.Range(minLife, maxLife);
        }

        void Start()
        {
            go.SetActive(false);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }

        public override void EnableEffect()
        {
        }

        public override void DisableEffect()
        {
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }

            Hide();
        }

        public override void Show()
        {
            go.SetActive(true);

            if (childToRotate != null)
            {
                Rotation();
            }

            // Cancelling the previous timer lets rapid shots extend the flash instead of an older
            // timer hiding the new one early.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(hideTime, this,
                cacheAction => { (cacheAction.Context as MuzzleFlash).Hide(); });
        }

        public override void Hide()
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }

        private void Rotation()
        {
            Quaternion cacheRotation = childToRotate.localRotation;
            Vector3 cacheAngles = cacheRotation.eulerAngles;

            cacheAngles.x = cacheRotation.eulerAngles.x;
            cacheAngles.y = cacheRotation.eulerAngles.y;
            // Each Show adds 10 degrees about local Z. eulerAngles returns angles in the 0 to 360
            // range, so the value keeps wrapping; 355 becomes 5.
            cacheAngles.z = cacheRotation.eulerAngles.z + 10;

            cacheRotation = Quaternion.Euler(cacheAngles);

            childToRotate.localRotation = cacheRotation;
        }
    }
}
