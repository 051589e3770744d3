/*
 * Blink effect that creates a white 50 by 50 NGUI texture under a given transform and toggles it
 * every 0.35 seconds. DoEffect starts the toggle loop and schedules the end after the effect's
 * duration plus delay. EndEffect sets the finished flag, destroys the object and fires the finish
 * callback once.
 */
namespace welvalin.FX {
	using welvalin.core;
	using welvalin.parsedata;
	using welvalin.util;
	using System;
	using UnityEngine;

	[Serializable]
    public class ISequenceBlinkObject : ISequenceAnimations {

        private float durationTime = 0.5f;
        private float delay;

        private Vector3 onPositionObject;

        private UITexture blinkImage;
        private GameObject blinkGO;

        private bool _isActive;
        private bool _isFinished;

        private Transform _rect;

        private System.Action OnFXFinished;

        public ISequenceBlinkObject(Transform transform, Effect effect) {
            durationTime = effect.Duration;
            delay = effect.Delay;
            onPositionObject = effect.MovementOrScale;

            // _rect is still null inside the constructor, so it always takes the given transform.
            if (_rect == null) { _rect = transform; }

            blinkGO = new GameObject("BlinkObject");
            blinkGO.transform.parent = _rect;
            blinkGO.transform.localScale = Vector3.one;
            blinkGO.transform.localPosition = onPositionObject;
            blinkGO.layer = 5;

            blinkImage = NGUITools.AddChild<UITexture>(blinkGO.gameObject);
            blinkImage.mainTexture = Resources.Load<Texture>("white_empty");
            blinkImage.MakePixelPerfect();
            blinkImage.depth = 2;
            blinkImage.SetDimensions(50,50);

            _isFinished = false;
            _isActive = true;
        }

        public void SetData(params System.Object[] args) {}

        public void DoEffect(System.Action onFXFinished = null) {
            OnFXFinished = onFXFinished;

            // The object is set active, and Blink then flips it off at once, so the first 0.35
            // second phase is hidden.
            blinkGO.SetActive(_isActive);
            Blink();

            EG_Core.GetInstance().StartTimer(durationTime + delay, true, this, (cacheAction) => {
                (cacheAction.Context as ISequenceBlinkObject).EndEffect();
            });
        }

        private void Blink() {
            // A toggle timer still pending after EndEffect finds _isFinished set and stops, so it
            // never touches the destroyed object.
            if (!_isFinished) {
                _isActive = !_isActive;
                blinkGO.SetActive(_isActive);

                EG_Core.GetInstance().StartTimer(0.35f, true, this, (cacheAction) => {
                    (cacheAction.Context as ISequenceBlinkObject).Blink();
                });
            }
        }

        private void EndEffect() {
            _isFinished = true;
            GameObject.Destroy(blinkGO);
            TriggerFinishedEffect();
        }
        private void TriggerFinishedEffect() {
            if (OnFXFinished != null) {
                OnFXFinished();
            }
            // Clearing the callback means a later call cannot fire it a second time.
            OnFXFinished = null;
        }
    }
}
