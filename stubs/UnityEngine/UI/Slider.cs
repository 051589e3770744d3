// Stand-in for Unity UI's Slider: value clamped to its range; onValueChanged fires when the value changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        /// <summary>
        /// Unity's Slider also has BottomToTop and TopToBottom.
        /// </summary>
        public enum Direction
        {
            LeftToRight,
            RightToLeft
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        /// <summary>
        /// The lower bound stays 0 because nothing here sets it; Unity's Slider lets minValue
        /// change it.
        /// </summary>
        private float min;
        private float max = 1f;
        private float current;
        private SliderEvent changed = new SliderEvent();

        public Direction direction { get; set; }
        [field: SerializeField] public RectTransform handleRect { get; set; }

        public SliderEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                if (max == value)
                    return;
                max = value;
                this.value = current;
            }
        }

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (current == v)
                    return;
                current = v;
                changed.Invoke(v);
            }
        }
    }
}
