using System;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// A timed change of one attribute (ModifierData) with an optional effect. While running it
    /// ticks once a second through the core timers: each tick consumes one second and executes the
    /// effect again; a TimeActive of -1 never ends.
    /// </summary>
    [Serializable]
    public class Modifier
    {
        #region FIELDS
        private uint id;
        private uint entityId;
        private bool overwrite;
        private ModifierData data = new ModifierData();
        private BaseModifierEffect effect;
        private bool isRunning;
        private uint timerId;
        private Action<Modifier> onEnded;
        #endregion

        #region PROPERTIES
        public uint Id { get { return id; } }
        public bool ShouldOverwrite { get { return overwrite; } }
        public ModifierData GetData { get { return data; } }
        public BaseModifierEffect GetModifierEffect { get { return effect; } }
        #endregion

        #region METHODS
        public Modifier()
        {
        }

        public void Init(uint id, uint entityId, int timeActive, float value, GameEnums.AttributeFormulas formula, GameEnums.AttributeType attrType, bool overwrite, BaseModifierEffect effect)
        {
            StopTimer();
            this.id = id;
            this.entityId = entityId;
            this.overwrite = overwrite;
            this.effect = effect;
            data.Init(timeActive, value, formula, attrType, OnTimeCompleted);
        }

        public void Reset()
        {
            data.Reset();
            if (effect != null)
            {
                effect.Reset();
            }
        }

        public void OverwriteData(float value)
        {
            data.UpdateDataValue(value);
        }

        /// <summary>
        /// A modifier that is not running (never started, or its time is over) is free for reuse.
        /// </summary>
        public bool IsModifierEnded()
        {
            return !isRunning;
        }

        /// <summary>
        /// Takes the time and value of another modifier with the same id; the running countdown
        /// goes on with the new time.
        /// </summary>
        public void OverwriteWith(Modifier other)
        {
            data.SetNewTime(other.data.TimeActive);
            data.UpdateDataValue(other.data.Value);
            if (effect == null && other.effect != null)
            {
                effect = other.effect;
            }
        }

        public void Start(Action<Modifier> onEnded)
        {
            this.onEnded = onEnded;
            isRunning = true;
            StopTimer();
            if (effect != null)
            {
                effect.Execute();
            }
            // The effect may have ended the modifier already (e.g. a killing poison tick).
            if (isRunning)
            {
                StartTick();
            }
        }

        /// <summary>
        /// Ends before the time is over; a running effect stops without its finish callback.
        /// </summary>
        public void Stop()
        {
            bool wasRunning = isRunning;
            StopTimer();
            isRunning = false;
            onEnded = null;
            if (wasRunning && effect != null)
            {
                effect.StopExecutionwithDestroy();
            }
        }

        private void StartTick()
        {
            if (data.TimeActive == -1)
            {
                return;
            }
            EG_Core core = EG_Singleton<EG_Core>.GetInstance();
            if (core == null || !core.CheckIfTimerManagerWasInitiated())
            {
                return;
            }
            timerId = core.StartTimerId(1f, this, cacheTimer => ((Modifier)cacheTimer.Context).OnTick());
        }

        private void OnTick()
        {
            timerId = 0;
            if (!isRunning)
            {
                return;
            }
            data.ConsumeTime();
            if (!isRunning)
            {
                return;
            }
            if (effect != null)
            {
                effect.Execute();
            }
            if (isRunning)
            {
                StartTick();
            }
        }

        private void OnTimeCompleted()
        {
            if (!isRunning)
            {
                return;
            }
            Action<Modifier> ended = onEnded;
            StopTimer();
            isRunning = false;
            onEnded = null;
            // The owner drops the modifier before the effect stops, so attribute reads done while
            // stopping (e.g. the slow-down refreshing speeds) no longer see it.
            if (ended != null)
            {
                ended(this);
            }
            if (effect != null)
            {
                effect.StopExecution();
            }
        }

        private void StopTimer()
        {
            if (timerId == 0)
            {
                return;
            }
            EG_Core core = EG_Singleton<EG_Core>.GetInstance();
            if (core != null)
            {
                core.StopTimerWithID(timerId);
            }
            timerId = 0;
        }
        #endregion
    }
}
