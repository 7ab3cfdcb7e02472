/*
 * Owns three Standard-shader materials for a KT board, one each for the faces, the outer edge and
 * the hole edges, all starting white. Each setter changes the color or main texture of one
 * material in place. Any renderer using that Material object sees the change.
 */
using UnityEngine;

namespace DorbeLix
{
    /// <summary>
    /// KT板的三种材质：正反面、外侧边、孔洞侧边
    /// </summary>
    public class KTModelMaterial
    {
        public class KTMaterial
        {
            private Material m_material;
            public Material material
            {
                get { return m_material; }
            }

            /// <summary>
            /// This reads from the material, so it reflects the last SetColor.
            /// </summary>
            public Color color
            {
                get { return m_material.color; }
            }

            public Texture texture
            {
                get { return m_material.mainTexture; }
                set { m_material.mainTexture = value; }
            }

            public KTMaterial(Color color)
            {
                m_material = new Material(Shader.Find("Standard"));
                m_material.color = color;
            }

            public void SetColor(Color color)
            {
                m_material.color = color;
            }
        }

        private KTMaterial m_frontMat;
        public KTMaterial FrontMat
        {
            get { return m_frontMat; }
        }

        private KTMaterial m_edgeMat;
        public KTMaterial EdgeMat
        {
            get { return m_edgeMat; }
        }

        private KTMaterial m_holeMat;
        public KTMaterial HoleMat
        {
            get { return m_holeMat; }
        }

        public KTModelMaterial()
        {
            m_frontMat = new KTMaterial(Color.white);
            m_edgeMat = new KTMaterial(Color.white);
            m_holeMat = new KTMaterial(Color.white);
        }

        public void SetFrontColor(Color color)
        {
            m_frontMat.SetColor(color);
        }

        public void SetEdgeColor(Color color)
        {
            m_edgeMat.SetColor(color);
        }

        public void SetHoleColor(Color color)
        {
            m_holeMat.SetColor(color);
        }

        /// <summary>
        /// Only the front material takes a texture. The edge and hole materials stay plain color.
        /// </summary>
        public void SetFrontTexture(Texture2D texture)
        {
            m_frontMat.texture = texture;
        }
    }
}
