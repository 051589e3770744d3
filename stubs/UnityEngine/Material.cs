// Stand-in for Unity's Material and Shader: named shader properties kept in memory, nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count;
                    ids[name] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<int, float>(source.floats);
            colors = new Dictionary<int, Color>(source.colors);
            textures = new Dictionary<int, Texture>(source.textures);
            offsets = new Dictionary<int, Vector2>(source.offsets);
            scales = new Dictionary<int, Vector2>(source.scales);
        }

        /// <summary>
        /// The shader property is private here, while Unity's Material exposes shader publicly for
        /// reading and assigning.
        /// </summary>
        private Shader shader { get; set; }

        public Color color
        {
            get { return GetColor(ColorId); }
            set { SetColor(ColorId, value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return offsets.TryGetValue(MainTexId, out Vector2 v) ? v : Vector2.zero; }
            set { offsets[MainTexId] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return scales.TryGetValue(MainTexId, out Vector2 v) ? v : Vector2.one; }
            set { scales[MainTexId] = value; }
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        private void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        private float GetFloat(int nameID) => floats.TryGetValue(nameID, out float v) ? v : 0f;

        private void SetColor(int nameID, Color value) => colors[nameID] = value;
        private Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color c) ? c : Color.white;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        private void SetTexture(int nameID, Texture value) => textures[nameID] = value;
    }
}
