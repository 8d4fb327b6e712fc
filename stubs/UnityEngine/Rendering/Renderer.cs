// Stand-in for Unity's Renderer: it keeps its materials; reading material(s) first makes the renderer's own
// copies (instances), as in Unity, while sharedMaterial(s) are the assets themselves. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool m_Instanced;

        public Material sharedMaterial { get => m_Materials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set
            {
                m_Materials = (Material[])value.Clone();
                m_Instanced = false;
            }
        }

        public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }

        public Material[] materials
        {
            get
            {
                if (!m_Instanced) m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                m_Instanced = true;
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
