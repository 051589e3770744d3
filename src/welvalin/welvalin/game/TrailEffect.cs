/*
 * Weapon trail switched on and off by enabling its TrailRenderer; EnableEffect and DisableEffect
 * forward to Show and Hide.
 */
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class TrailEffect : WeaponVisualEffect
    {
        [SerializeField] private TrailRenderer trailEffect;

        public override void Show()
        {
            trailEffect.enabled = true;
        }

        public override void Hide()
        {
            // Clearing drops the stored trail points, so the next Show does not draw a streak from
            // old positions.
            trailEffect.Clear();
            trailEffect.enabled = false;
        }

        public override void EnableEffect()
        {
            Show();
        }

        public override void DisableEffect()
        {
            Hide();
        }
    }
}
