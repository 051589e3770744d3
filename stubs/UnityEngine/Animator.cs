// Stand-in for Unity's Animator, RuntimeAnimatorController and AnimationClip: parameters stored by hash, nothing is animated.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private readonly List<AnimationCurve> curves = new List<AnimationCurve>();

        public float length
        {
            get
            {
                float end = 0f;
                foreach (AnimationCurve c in curves)
                {
                    if (c.length > 0)
                        end = Math.Max(end, c[c.length - 1].time);
                }
                return end;
            }
        }

        /// <summary>
        /// The path, type and property name are ignored, and the curve only feeds length; Unity
        /// binds the curve to that property.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null)
                curves.Add(curve);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        private static readonly uint[] crcTable = CreateTable();

        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, float> floatVelocities = new Dictionary<int, float>();
        private Dictionary<int, int> ints = new Dictionary<int, int>();
        private Dictionary<int, bool> bools = new Dictionary<int, bool>();

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public void SetFloat(int id, float value) => floats[id] = value;

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f || deltaTime <= 0f)
            {
                floats[id] = value;
                floatVelocities[id] = 0f;
                return;
            }
            float velocity = floatVelocities.TryGetValue(id, out float v) ? v : 0f;
            floats[id] = Mathf.SmoothDamp(GetFloat(id), value, ref velocity, dampTime, float.PositiveInfinity, deltaTime);
            floatVelocities[id] = velocity;
        }

        /// <summary>
        /// Private here; Unity's GetFloat is public.
        /// </summary>
        private float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;

        public void SetInteger(int id, int value) => ints[id] = value;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => bools[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        /// <summary>
        /// Private here; Unity's ResetTrigger(int) is public.
        /// </summary>
        private void ResetTrigger(int id) => bools[id] = false;

        /// <summary>
        /// Empty here, unlike Unity, where it ends playback mode.
        /// </summary>
        public void StopPlayback()
        {
        }
    }
}
