// Stand-in for DOTween's Tween/Tweener: a tween that advances with time (delay, ease, loops, callbacks, kill).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal bool active = true;
        private bool started;
        private float elapsedDelay;
        private float position;
        private int completedLoops;

        internal abstract void Startup();

        internal abstract void Apply(float easedPosition, int incrementalLoops);

        private bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object obj = target as UnityEngine.Object;
                if ((object)obj == null) return false;
                return obj == null || (obj is Component component && component.gameObject == null);
            }
        }

        /// <summary>
        /// Time moves only through Advance here; real DOTween tweens are updated each frame by
        /// DOTween's own component.
        /// </summary>
        internal void Advance(float deltaTime)
        {
            if (!active) return;
            if (TargetDestroyed)
            {
                active = false;
                return;
            }
            if (!started)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
                started = true;
                Startup();
            }
            position += deltaTime;
            int totalLoops = loops == 0 ? 1 : loops;
            while (duration > 0f && position >= duration && (totalLoops < 0 || completedLoops + 1 < totalLoops))
            {
                position -= duration;
                completedLoops++;
            }
            if (duration > 0f && position < duration)
            {
                ApplyAt(position / duration, completedLoops);
                Call(onUpdate);
                return;
            }
            ApplyAt(1f, completedLoops);
            Call(onUpdate);
            if (!active) return;
            active = false;
            Call(onComplete, true);
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete && !TargetDestroyed)
            {
                if (!started)
                {
                    started = true;
                    Startup();
                }
                int last = loops < 0 ? completedLoops : Math.Max(loops, 1) - 1;
                ApplyAt(1f, last);
                active = false;
                Call(onComplete, true);
            }
            active = false;
        }

        private void ApplyAt(float progress, int loopIndex)
        {
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) progress = 1f - progress;
            Apply(EaseCurves.Evaluate(ease, progress), loopType == LoopType.Incremental ? loopIndex : 0);
        }

        private void Call(TweenCallback callback, bool evenIfInactive = false)
        {
            if (callback == null || (!active && !evenIfInactive)) return;
            callback();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly Func<T, T, float, T> lerp;
        private T startValue;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Apply(float easedPosition, int incrementalLoops)
        {
            setter(lerp(startValue, endValue, incrementalLoops + easedPosition));
        }
    }
}
