/*
 * Fade effect that puts a copy of a UITexture's image on an instantiated FadeObject prefab under
 * the same transform and fades it in. The constructor sets up the copy and clears the source
 * texture. When the fade-in ends, the caller's callback runs once. Depending on the effect's
 * Disappear and Destroy flags, the copy then stays, is destroyed after TimeToDisappear, or fades
 * out after TimeToDisappear.
 */
namespace welvalin.FX {
	using System;
	using welvalin.core;
	using welvalin.parsedata;
	using welvalin.ui;
	using welvalin.util;
	using UnityEngine;

    [Serializable]
    public class ISequenceFade : ISequenceAnimations {
        private float durationTime = 0.5f;
        private float delay;

        private Vector3 onPositionObject;
        private GameObject fadeObj;
        private UITexture image;
        private AlphaBlendNGUICanvasOpenCloseFX alphaObject;
        private uint timerId;
        private bool destroy;
        private bool disappear;
        private float timeToDisappear;

        private UIPanel panel;

        private System.Action onFXFinished;

        public ISequenceFade(Transform transform, Effect effect) {
            durationTime = effect.Duration;
            delay = effect.Delay;
            onPositionObject = effect.MovementOrScale;
            timeToDisappear = effect.TimeToDisappear;
            destroy = effect.Destroy;
            disappear = effect.Disappear;

            // The prefab must carry a UIPanel and an AlphaBlendNGUICanvasOpenCloseFX at its root
            // and a UITexture among its children.
            fadeObj = UnityEngine.Object.Instantiate(Resources.Load("Components/FadeObject")) as GameObject;
            panel = fadeObj.GetComponent<UIPanel>();
            panel.depth = effect.Depth;

            fadeObj.transform.parent = transform;
            fadeObj.transform.localScale = Vector3.one;
            fadeObj.transform.localPosition = Vector3.zero;

            image = fadeObj.GetComponentInChildren<UITexture>();
            image.mainTexture = transform.GetComponent<UITexture>().mainTexture;
            
            alphaObject = fadeObj.GetComponent<AlphaBlendNGUICanvasOpenCloseFX>();
            alphaObject.SetFadeTimes(durationTime, 1f,delay);
	        // The copy takes the source's size, read while the source still holds its texture.
	        image.SetDimensions(transform.GetComponent<UITexture>().width, transform.GetComponent<UITexture>().height);
            // With the source texture cleared, the image shows only through the faded copy.
            transform.GetComponent<UITexture>().mainTexture = null;

        }

        public void SetData(params System.Object[] args) {}

        public void DoEffect(System.Action onFXFinished = null) {
            this.onFXFinished = onFXFinished;
            alphaObject.DoOpenEffect(TriggerFinishedEffect);
        }

        private void TriggerFinishedEffect() {
            if (onFXFinished != null) {
                onFXFinished();
            }
            onFXFinished = null;
            
            // The cases are as follows. If Disappear and Destroy are both false, the copy stays.
            // If Disappear is false and Destroy is true, the copy is destroyed after
            // TimeToDisappear. If Disappear is true, the copy fades out after TimeToDisappear and
            // then goes to DestroyObject.
            if (!disappear) 
            {
                if (destroy) {
                    timerId = EG_Core.GetInstance().StartTimerId(timeToDisappear, true, this, (cacheAction) => {
                        (cacheAction.Context as ISequenceFade).DestroyObject();
                    });
                }
            } 
            else 
            {
                timerId = EG_Core.GetInstance().StartTimerId(timeToDisappear, true, this, (cacheAction) => {
                    (cacheAction.Context as ISequenceFade).FadeOut();
                });
            }
        }

        private void FadeOut() {
            alphaObject.DoCloseEffect(DestroyObject);
        }

        /// <summary>
        /// Both paths end here, so with Destroy false a faded-out copy stays in the hierarchy.
        /// </summary>
        private void DestroyObject() {
            if (!destroy) {
                return;
            }

            GameObject.Destroy(fadeObj);
        }
    }
}
