/*
 * Unity component that holds a weapon's scene presence: its attack points, visual effects and
 * sound sets. Awake passes every sound to EG_Core.SetId. Attack then shows the object, shows all
 * effects, and plays the next attack sound and the next bullet-case sound. Each sound set is
 * cycled by its own counter, reload sounds play after a 0.1 s timer, and showing or hiding the
 * weapon switches the effects together with the GameObject's active state.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class WeaponGameobject : MonoBehaviour 
    {
        [SerializeField] private Transform[] attackPointTR;
        /// <summary>
        /// Serialized effects come first; SetVisualEffects appends more at runtime.
        /// </summary>
        [SerializeField] private List<WeaponVisualEffect> weaponEffects;
        /// <summary>
        /// When set, Init hides the weapon at start-up.
        /// </summary>
        [SerializeField] private bool isHidden;

        [Header("Sound")]
        [SerializeField] private AudioFile[] attackSounds = default;
        [SerializeField] private AudioFile[] reloadSounds = default;
        [SerializeField] private AudioFile[] bulletCaseSounds = default;
        [SerializeField] private AudioFile changeWeaponSound = default;

        /// <summary>
        /// Cycling indices into the three sound arrays; each is advanced before use.
        /// </summary>
        int bulletCaseSoundCounter;
        int soundReloadUsed;
        int soundAttackUsed;

        public Transform[] GetAttackPoints { get { return attackPointTR; } }
        public bool IsVisible { get { return gameObject.activeInHierarchy; } }

        private void Awake()
        {
            for (int i = 0; i < attackSounds.Length; i++)
            {
                EG_Core.GetInstance().SetId(attackSounds[i]);
            }

            for (int i = 0; i < reloadSounds.Length; i++)
            {
                EG_Core.GetInstance().SetId(reloadSounds[i]);
            }

            for (int i = 0; i < bulletCaseSounds.Length; i++)
            {
                EG_Core.GetInstance().SetId(bulletCaseSounds[i]);
            }

            EG_Core.GetInstance().SetId(changeWeaponSound);
        }

        public void Init()
        {
            if(isHidden)
            {
                ShowWeapon(false);
            }
        }

        /// <summary>
        /// Runs Destroy before clearing the references, since Destroy iterates weaponEffects.
        /// </summary>
        private void OnDestroy()
        {
            Destroy();
            weaponEffects = null;
            attackSounds = null;
            reloadSounds = null;
            bulletCaseSounds = null;
        }

        public void Destroy()
        {
            if (weaponEffects != null)
            {
                for (int i = 0; i < weaponEffects.Count; i++)
                {
                    weaponEffects[i].DisableEffect();
                }
            }

            // Uses Unity's null test, which treats a destroyed GameObject as null.
            if (gameObject != null)
            {
                gameObject.SetActive(false);
            }
        }

        public void ShowWeapon(bool isvisible)
        {
            if(!isvisible)
            {
                for (int i = 0; i < weaponEffects.Count; i++)
                {
                    weaponEffects[i].DisableEffect();
                }
            }
            else
            {
                for (int i = 0; i < weaponEffects.Count; i++)
                {
                    weaponEffects[i].EnableEffect();
                }
            }
            // Effects are switched before the GameObject's active state changes.
            gameObject.SetActive(isvisible);
        }

        /// <summary>
        /// Both branches append, so new effects always go after the existing ones; nothing is
        /// replaced or deduplicated.
        /// </summary>
        public void SetVisualEffects(WeaponVisualEffect[] newWeaponEffects)
        {
            if (weaponEffects.Count > 0)
            {
                for (int i = 0; i < newWeaponEffects.Length; i++)
                {
                    weaponEffects.Add(newWeaponEffects[i]);
                }
            } 
            else
            {
                for (int i = 0; i < newWeaponEffects.Length; i++)
                {
                    weaponEffects.Add(newWeaponEffects[i]);
                }
            }
        }

        public void Attack()
        {
            ShowWeapon(true);
            ShowEffects();
            PlayAttackSound();
            PlayBulletCaseSound();
        }

        public void ShowEffects()
        {
            for (int i = 0; i < weaponEffects.Count; i++)
            {
                weaponEffects[i].Show();
            }
        }

        public void DisableEffects()
        {
            for (int i = 0; i < weaponEffects.Count; i++)
            {
                weaponEffects[i].DisableEffect();
            }
        }

        public void ActiveEffects()
        {
            for (int i = 0; i < weaponEffects.Count; i++)
            {
                weaponEffects[i].EnableEffect();
            }
        }

        /// <summary>
        /// Returns the duration of the last effect in the list, not the longest; e.g. durations
        /// 0.2, 0.5 and 0.3 give 0.3, and an empty list gives 0.
        /// </summary>
        public float GetEffectDurationTime()
        {
            float duration = 0.0f;
            for (int i = 0; i < weaponEffects.Count; i++)
            {
                duration =  weaponEffects[i].EffectDuration; 
            }
            return duration;
        }

        public void PlayAttackSound()
        {
            if(attackSounds.Length == 0)
            {
                return;
            }

            // The counter is advanced before use, so with three sounds the order is 1, 2, 0, 1.
            // The empty check above keeps the modulo from dividing by zero.
            soundAttackUsed = (soundAttackUsed + 1) % attackSounds.Length;
            EG_Core.GetInstance().PlaySound(attackSounds[soundAttackUsed], attackSounds[soundAttackUsed].GetVolume(), false);
        }

        public void PlayReloadSound()
        {
            if (reloadSounds.Length == 0)
            {
                return;
            }

            // Plays after 0.1 s; the callback gets this component back through the timer's
            // Context.
            EG_Core.GetInstance().StartTimer(0.1f, this, (cacheAction) =>
            {
               (cacheAction.Context as WeaponGameobject).PlayReloadDelayed();
            });
        }

        private void PlayBulletCaseSound()
        {
            if (bulletCaseSounds.Length == 0)
            {
                return;
            }

            bulletCaseSoundCounter = (bulletCaseSoundCounter + 1) % bulletCaseSounds.Length; 
            EG_Core.GetInstance().PlaySound(bulletCaseSounds[bulletCaseSoundCounter], bulletCaseSounds[bulletCaseSoundCounter].GetVolume(), false);
        }

        public void PlayChangeWeaponSound()
        {
            // Plays the single change sound with no empty check.
            EG_Core.GetInstance().PlaySound(changeWeaponSound, changeWeaponSound.GetVolume(), false);
        }

        private void PlayReloadDelayed()
        {
            // Uses the same advance-then-play cycle as the attack sounds. PlayReloadSound
            // schedules this only when reloadSounds is non-empty, which keeps the modulo safe.
            soundReloadUsed = (soundReloadUsed + 1) % reloadSounds.Length;

            EG_Core.GetInstance().PlaySound(reloadSounds[soundReloadUsed], reloadSounds[soundReloadUsed].GetVolume(), false);
        }
    }
}
