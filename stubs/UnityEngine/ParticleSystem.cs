// Stand-in for Unity's ParticleSystem: play state and main-module settings kept; no particles; a non-looping system ends after duration plus lifetime.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        TwoConstants = 3
    }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;
            public float curveMultiplier;

            private MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = 0f;
                constantMax = constant;
                curveMultiplier = 1f;
            }

            internal float Multiplier
            {
                get { return mode == ParticleSystemCurveMode.Constant || mode == ParticleSystemCurveMode.TwoConstants ? constantMax : curveMultiplier; }
                set
                {
                    if (mode == ParticleSystemCurveMode.TwoConstants)
                    {
                        constantMin = constantMax == 0f ? value : constantMin * value / constantMax;
                        constantMax = value;
                    }
                    else if (mode == ParticleSystemCurveMode.Constant)
                        constantMax = value;
                    else
                        curveMultiplier = value;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = Math.Max(0.05f, value); }
            }

            public int maxParticles { get { return system.maxParticles; } set { system.maxParticles = Math.Max(0, value); } }
            public float startDelayMultiplier { get { return system.startDelay.Multiplier; } set { system.startDelay.Multiplier = value; } }
            public MinMaxCurve startSize { get { return system.startSize; } set { system.startSize = value; } }
        }

        private float duration = 5f;
        private bool loop = true;
        private int maxParticles = 1000;
        private MinMaxCurve startDelay = 0f;
        private MinMaxCurve startLifetime = 5f;
        private MinMaxCurve startSize = 1f;

        private bool playing;
        private float playedTime;
        private float lastClock;

        public MainModule main => new MainModule(this);

        private void Advance()
        {
            float now = Time.time;
            if (playing)
            {
                playedTime += Math.Max(0f, now - lastClock);
                // Only constantMax of each curve counts, and the start delay is added too: a delay
                // of 1, a duration of 5 and a lifetime of 5 end play after 11 seconds. Unity keeps
                // the system alive until its last particle has died.
                if (!loop && playedTime >= startDelay.constantMax + duration + startLifetime.constantMax)
                    playing = false;
            }
            lastClock = now;
        }

        private bool isPlaying
        {
            get
            {
                Advance();
                return playing;
            }
        }

        public bool isStopped => !isPlaying;

        private IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren || owner == null)
                return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Advance();
                if (!ps.playing)
                    ps.playedTime = 0f;
                ps.playing = true;
            }
        }

        public void Stop() => Stop(true);

        private void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                // Stopping ends the system at once here, whereas Unity's Stop() by default only
                // stops emitting and stays alive while particles remain.
                ps.playing = false;
                ps.playedTime = 0f;
            }
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.isPlaying)
                    return true;
            }
            return false;
        }
    }
}
