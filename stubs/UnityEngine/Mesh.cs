// Stand-in for Unity's Mesh, MeshFilter and MeshTopology: geometry arrays kept, bounds computed, nothing is uploaded.
using System;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0
    }

    public class Mesh : Object
    {
        private int[] indices = new int[0];
        private MeshTopology topology = MeshTopology.Triangles;

        /// <summary>
        /// These array properties hand out and keep the very array given, whereas Unity's Mesh
        /// copies arrays on every read and assignment.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public Bounds bounds { get; set; }

        public int[] triangles
        {
            get { return topology == MeshTopology.Triangles ? (int[])indices.Clone() : new int[0]; }
            // Unlike Unity, assigning triangles here neither recalculates bounds nor checks
            // indices against the vertex count.
            set { SetIndices(value, MeshTopology.Triangles, 0); }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh != 0)
                throw new IndexOutOfRangeException("Mesh.SetIndices: submesh index out of range");
            this.indices = indices == null ? new int[0] : (int[])indices.Clone();
            this.topology = topology;
        }

        public void RecalculateBounds()
        {
            Vector3[] v = vertices ?? new Vector3[0];
            Bounds b = new Bounds();
            if (v.Length > 0)
            {
                Vector3 lo = v[0], hi = v[0];
                for (int i = 1; i < v.Length; i++)
                {
                    lo = Vector3.Min(lo, v[i]);
                    hi = Vector3.Max(hi, v[i]);
                }
                b.SetMinMax(lo, hi);
            }
            bounds = b;
        }

        /// <summary>
        /// MemberwiseClone leaves the copy sharing its arrays with the source, unlike Unity's mesh
        /// copy.
        /// </summary>
        internal Mesh Copy()
        {
            Mesh m = (Mesh)MemberwiseClone();
            m.NewInstanceId();
            m.name = name + " Instance";
            return m;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh current;
        [NonSerialized] private bool owned;

        public Mesh mesh
        {
            get
            {
                if (current == null || !owned)
                {
                    current = current == null ? new Mesh() : current.Copy();
                    owned = true;
                }
                return current;
            }
            set
            {
                current = value;
                owned = true;
            }
        }
    }
}
