/*
 * Each frame moves alpha toward 1 or 0 so a full fade takes fadeTime seconds; BeginFade picks the
 * direction and returns that duration.
 */
using UnityEngine;

namespace ValriRix.Intro
{
    public class Fading : MonoBehaviour
    {
        public float fadeTime = 0.8f;

        private float alpha = 1.0f;
        private int fadeDir = -1;

        void Update()
        {
            alpha = Mathf.Clamp01(alpha + fadeDir * Time.deltaTime / fadeTime);
        }

        public float BeginFade(int direction)
        {
            fadeDir = direction;
            return fadeTime;
        }
    }
}
