// Stand-in for Unity's LayerMask: 32-bit layer mask with int conversions and the built-in layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        /// <summary>
        /// Only the built-in layer names exist here until SetLayerName fills others; Unity reads
        /// user layer names from the project's tag manager settings. NameToLayer is private here
        /// but public in Unity.
        /// </summary>
        private static readonly string[] layerNames = CreateNames();

        private static string[] CreateNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++)
                names[i] = "";
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        internal static void SetLayerName(int layer, string name)
        {
            if (layer >= 0 && layer < 32)
                layerNames[layer] = name ?? "";
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 ? layerNames[layer] : "";
        }

        private static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            return Array.IndexOf(layerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
