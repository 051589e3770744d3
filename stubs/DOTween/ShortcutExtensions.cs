// Stand-in for DOTween's Transform shortcuts (DOMove, DOLocalMove, DOScale, DOLocalRotate, DOPunchScale, DOShakePosition, ...) and DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static readonly System.Random random = new System.Random();

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            DOSetter<float> setter = y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, snapping ? MathF.Round(y) : y, p.z);
            };
            return Make(target, () => target.localPosition.y, setter, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration)
        {
            Vector3 applied = Vector3.zero;
            DOGetter<Vector3> getter = () =>
            {
                applied = Vector3.zero;
                return applied;
            };
            DOSetter<Vector3> setter = v =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x + v.x - applied.x, s.y + v.y - applied.y, s.z + v.z - applied.z);
                applied = v;
            };
            return Make(target, getter, setter, byValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.FastBeyond360)
            {
                return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
            }
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion start = Quaternion.identity;
                DOGetter<Vector3> getter = () =>
                {
                    start = target.localRotation;
                    return Vector3.zero;
                };
                return Make(target, getter, v => target.localRotation = start * Quaternion.Euler(v), endValue, duration);
            }
            Tweener tween = new ValueTweener<Quaternion>(() => target.localRotation, q => target.localRotation = q,
                Quaternion.Euler(endValue), duration, (a, b, t) => Quaternion.Slerp(a, b, t));
            tween.target = target;
            return DOTween.Add(tween);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.zero;
            DOGetter<float> getter = () =>
            {
                start = target.localScale;
                return 0f;
            };
            DOSetter<float> setter = p =>
            {
                float wave = MathF.Sin(p * MathF.PI * Math.Max(1, vibrato)) * (1f - p);
                if (wave < 0f) wave *= Math.Clamp(elasticity, 0f, 1f);
                target.localScale = new Vector3(start.x + punch.x * wave, start.y + punch.y * wave, start.z + punch.z * wave);
            };
            return Make(target, getter, setter, 1f, duration);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int steps = Math.Max(2, (int)MathF.Round(Math.Max(1, vibrato) * Math.Max(duration, 0.1f)));
            Vector3[] offsets = new Vector3[steps + 1];
            float mix = Math.Clamp(randomness / 180f, 0f, 1f);
            for (int i = 1; i < steps; i++)
            {
                float sign = i % 2 == 0 ? -1f : 1f;
                float fade = fadeOut ? 1f - (float)i / steps : 1f;
                offsets[i] = new Vector3(strength.x * Jitter(sign, mix), strength.y * Jitter(sign, mix), strength.z * Jitter(sign, mix)) * fade;
            }
            Vector3 start = Vector3.zero;
            DOGetter<float> getter = () =>
            {
                start = target.position;
                return 0f;
            };
            DOSetter<float> setter = p =>
            {
                float f = Math.Clamp(p, 0f, 1f) * steps;
                int i = Math.Min((int)f, steps - 1);
                float k = f - i;
                Vector3 a = offsets[i], b = offsets[i + 1];
                Vector3 offset = new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
                target.position = Snap(start + offset, snapping);
            };
            return Make(target, getter, setter, 1f, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            // Matches only tweens started from this component; real DOTween also kills tweens that
            // were given it as an id.
            return DOTween.KillTarget(target, complete);
        }

        private static float Jitter(float sign, float mix)
        {
            return sign * (1f - mix) + mix * (float)(random.NextDouble() * 2.0 - 1.0);
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }

        private static Tweener Make(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Tweener tween = new ValueTweener<Vector3>(getter, setter, endValue, duration,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t));
            tween.target = target;
            return DOTween.Add(tween);
        }

        private static Tweener Make(Transform target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            Tweener tween = new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
            tween.target = target;
            return DOTween.Add(tween);
        }
    }
}
