// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, ParticleSystem and LODGroup (Unity engine).
namespace UnityEngine
{
    /// <summary>
    /// Renderers only keep their materials and compute world bounds from the MeshFilter's mesh, and
    /// nothing is drawn. Material and mesh instancing copies the shared asset on first access and
    /// names the copy as Unity does.
    /// </summary>
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m == null || m.owner == this) return m;
            var inst = new Material(m) { name = m.name + " (Instance)", owner = this };
            m_Materials[i] = inst;
            return inst;
        }

        public Material material
        {
            get => m_Materials.Length > 0 ? Own(0) : null;
            set
            {
                if (value != null && value.owner == null) value.owner = this;
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                foreach (var m in m_Materials) if (m != null && m.owner == null) m.owner = this;
            }
        }

        internal virtual Mesh BoundsMesh
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                return f != null ? f.sharedMesh : null;
            }
        }

        public Bounds bounds
        {
            get
            {
                Mesh m = BoundsMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                return Collider.WorldBox(transform, m.bounds.center, m.bounds.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh { owner = this };
                else if (m_Mesh.owner == null) m_Mesh.owner = this;
                else if (m_Mesh.owner != this)
                {
                    var copy = m_Mesh.Clone();
                    copy.name = m_Mesh.name + " Instance";
                    copy.owner = this;
                    m_Mesh = copy;
                }
                return m_Mesh;
            }
            set
            {
                if (value != null && value.owner == null) value.owner = this;
                m_Mesh = value;
            }
        }
    }

    public sealed class LODGroup : Component { }

    public sealed class ParticleSystem : Component
    {
        MinMaxGradient m_StartColor = new MinMaxGradient(new Color(1, 1, 1, 1));
        MinMaxCurve m_StartSize = new MinMaxCurve(1f);

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem m_Owner;
            internal MainModule(ParticleSystem owner) { m_Owner = owner; }
            public MinMaxGradient startColor { get => m_Owner.m_StartColor; set => m_Owner.m_StartColor = value; }
            public MinMaxCurve startSize { get => m_Owner.m_StartSize; set => m_Owner.m_StartSize = value; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
        }
    }
}
