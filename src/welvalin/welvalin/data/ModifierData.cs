/*
 * Describes a timed attribute modifier: a value, the formula and attribute it applies to, and a
 * remaining duration counted down by ConsumeTime. The starting value is kept so Reset and Destroy
 * can restore it after UpdateDataValue changes Value. When the countdown reaches zero the
 * completion callback fires, and a TimeActive of -1 marks a modifier that never expires.
 */
using System;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class ModifierData
    {
        public int TimeActive { get; private set; }

        public GameEnums.AttributeFormulas Formula { get; private set; }

        public float Value { get; private set; }
        
        public GameEnums.AttributeType AttrType { get; private set; }

        private float initialValue;

        private Action onCompletedTime;


        public ModifierData(int timeActive, float value, GameEnums.AttributeFormulas formula, GameEnums.AttributeType attrType, Action oncompleted)
        {
            Formula = formula;
            Value = value;
            initialValue = value;
            TimeActive = timeActive;
            AttrType = attrType;
            onCompletedTime = oncompleted;
        }


        public ModifierData()
        {
            TimeActive = 0;
        }

        /// <summary>
        /// The copy shares the completion callback with the source.
        /// </summary>
        public ModifierData(ModifierData modifier)
        {
            Formula = modifier.Formula;
            AttrType = modifier.AttrType;
            Value = modifier.Value;
            initialValue = modifier.initialValue;
            TimeActive = modifier.TimeActive;
            onCompletedTime = modifier.onCompletedTime;
        }

        public ModifierData Clone()
        {
            return new ModifierData(this);
        }            

        public void Init(int timeActive, float value, GameEnums.AttributeFormulas formula, GameEnums.AttributeType attrType, Action onCompleted)
        {
            Formula = formula;
            Value = value;
            initialValue = value;
            TimeActive = timeActive;
            AttrType = attrType;
            onCompletedTime = onCompleted;
        }

        /// <summary>
        /// Each call removes one unit. From 2, the first call leaves 1 and the second reaches 0 and
        /// invokes the callback. Further calls at 0 drop to -1, are clamped back to 0 and invoke
        /// the callback again.
        /// </summary>
        public void ConsumeTime()
        {
            if (TimeActive == -1)
            {
                return;
            }

            this.TimeActive--;
            if(this.TimeActive <= 0)
            {
                this.TimeActive = 0;

                //call event and finish
                onCompletedTime?.Invoke();
            }
        }

        /// <summary>
        /// Passing -1 makes the modifier permanent, because ConsumeTime returns early for that
        /// value.
        /// </summary>
        public void SetNewTime(int time)
        {
            TimeActive = time;
        }

        public void UpdateDataValue(float value)
        {
            Value = value;
        }
        
        public void Reset()            
        {
            Value = initialValue;
        }

        /// <summary>
        /// Unlike Reset, this also drops the callback and zeroes the duration.
        /// </summary>
        public void Destroy()
        {
            Value = initialValue;
            onCompletedTime = null;
            TimeActive = 0;
        }
    }
}
