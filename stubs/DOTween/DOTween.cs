// Stand-in for DOTween's static DOTween class: init, generic To tweens, KillAll, Kill by target, and the hidden runner that advances tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;
        private static readonly InitSettings settings = new InitSettings();

        /// <summary>
        /// The three arguments are ignored in this stub; DOTween's Init applies them as the
        /// recycling, safe mode and log settings.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            EnsureRunner();
            return settings;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<uint> getter, DOSetter<uint> setter, uint endValue, float duration)
        {
            return Add(new ValueTweener<uint>(getter, setter, endValue, duration, (a, b, t) => (uint)Math.Max(0.0, Math.Round(a + ((double)b - a) * t))));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new ValueTweener<Color>(getter, setter, endValue, duration, LerpColor));
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = tweens.ToArray();
            int killed = 0;
            foreach (Tween tween in all)
            {
                if (!tween.active) continue;
                tween.Kill(complete);
                killed++;
            }
            tweens.RemoveAll(t => !t.active);
            return killed;
        }

        /// <summary>
        /// Only tweens whose target is this same reference are killed here; DOTween also matches
        /// tweens by the id given with SetId.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return KillTarget(targetOrId, complete);
        }

        internal static int KillTarget(object target, bool complete)
        {
            Tween[] all = tweens.ToArray();
            int killed = 0;
            foreach (Tween tween in all)
            {
                if (!tween.active || !ReferenceEquals(tween.target, target)) continue;
                tween.Kill(complete);
                killed++;
            }
            tweens.RemoveAll(t => !t.active);
            return killed;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            EnsureRunner();
            tweens.Add(tween);
            return tween;
        }

        private static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static void UpdateAll()
        {
            if (tweens.Count == 0) return;
            Tween[] current = tweens.ToArray();
            float deltaTime = Time.deltaTime;
            foreach (Tween tween in current)
            {
                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    tween.active = false;
                    Debug.LogError("DOTween: tween stopped after an error in its update or callbacks: " + e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        private static void EnsureRunner()
        {
            if (runner != null) return;
            if ((object)runner != null)
            {
                tweens.Clear();
            }
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTweenComponent>();
        }

        private sealed class InitSettings : IDOTweenInit
        {
            /// <summary>
            /// Only the tweener list grows here and sequencesCapacity is ignored; DOTween reserves
            /// room for both tweeners and sequences.
            /// </summary>
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
            {
                if (tweens.Capacity < tweenersCapacity) tweens.Capacity = tweenersCapacity;
                return this;
            }
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.UpdateAll();
        }
    }
}
