/*
 * Steps NGUI open and close effects through fixed frames of 0.25 s. The constructor builds one
 * panel with an alpha fade, sets its fields through Inspector and activates it. The tests then
 * check when callbacks fire, what alpha the panel holds and when the object is deactivated.
 */
using Host;
using UnityEngine;
using welvalin.welvalin.ui;
using Xunit;

namespace Game.Tests
{
    public class OpenCloseEffectTests
    {
        private readonly GameObject panelObject;
        private readonly UIPanel panel;
        private readonly AlphaBlendNGUICanvasOpenCloseFX fx;
        private int opened;
        private int closed;

        // A loading-screen panel as the host builds it: 0.25 s delay, 0.5 s fades.
        public OpenCloseEffectTests()
        {
            StandInEngine.Reset();
            panelObject = Scenes.NewObject("Panel", typeof(UIPanel), typeof(TweenAlpha), typeof(AlphaBlendNGUICanvasOpenCloseFX));
            panel = panelObject.GetComponent<UIPanel>();
            panelObject.GetComponent<TweenAlpha>().enabled = false;
            fx = panelObject.GetComponent<AlphaBlendNGUICanvasOpenCloseFX>();
            Inspector.Set(fx, "canvasGroup", panel);
            Inspector.Set(fx, "fadeInTime", 0.5f);
            Inspector.Set(fx, "fadeOutTime", 0.5f);
            Inspector.Set(fx, "delayTime", 0.25f);
            panelObject.SetActive(true);
        }

        [Fact]
        public void OpenAndCloseCallBackOnceAfterDelayAndFadeTime()
        {
            fx.DoOpenEffect(() => opened++);
            // Two frames make 0.5 s: past the 0.25 s delay and halfway into the 0.5 s fade, so
            // alpha sits strictly between 0 and 1 and no callback has fired.
            TestCore.Frames(2, 0.25f);
            Assert.Equal(0, opened);
            Assert.InRange(panel.alpha, 0.01f, 0.99f);
            // The third frame reaches 0.75 s, which is the delay plus the fade, so the callback
            // fires exactly once and alpha is fully 1.
            TestCore.Frames(1, 0.25f);
            Assert.Equal(1, opened);
            Assert.Equal(1f, panel.alpha);

            fx.DoCloseEffect(() => closed++);
            TestCore.Frames(2, 0.25f);
            Assert.Equal(0, closed);
            // Midway through the close the object stays active; it is only switched off when the
            // fade ends.
            Assert.True(panelObject.activeSelf);
            TestCore.Frames(1, 0.25f);
            Assert.Equal(1, closed);
            Assert.Equal(0f, panel.alpha);
            Assert.False(panelObject.activeSelf);

            // Four more frames, 1 s, prove that neither callback fires again.
            TestCore.Frames(4, 0.25f);
            Assert.Equal(1, opened);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void ClosingAHiddenPanelCallsBackAtOnce()
        {
            panel.alpha = 0f;
            // With alpha already 0 there is nothing to fade, so the callback runs synchronously,
            // before any frame passes.
            fx.DoCloseEffect(() => closed++);
            Assert.Equal(1, closed);
            Assert.False(panelObject.activeSelf);
        }

        // A sliding panel opened again from its own close callback ends open and calls back.
        [Fact]
        public void ASlidingPanelReopenedFromItsCloseCallbackOpens()
        {
            GameObject slide = Scenes.NewObject("Slide", typeof(TweenedNGUIPositionOpenCloseFX));
            slide.GetComponent<TweenPosition>().enabled = false;
            TweenedNGUIPositionOpenCloseFX move = slide.GetComponent<TweenedNGUIPositionOpenCloseFX>();
            slide.SetActive(true);
            // The close callback starts an open on the same effect, which must not be undone when
            // the close finishes.
            move.DoCloseEffect(() => move.DoOpenEffect(() => opened++));
            // Eight frames give 2 s for both the close and the following open to finish.
            TestCore.Frames(8, 0.25f);
            Assert.Equal(1, opened);
            Assert.True(slide.activeSelf);
        }
    }
}
