/*
 * Defines an interleaved vertex with a position, a normal and a packed colour, for XNA vertex
 * buffers. The GPU reads it through VertexDecl, whose offsets are summed from Marshal.SizeOf of
 * the preceding field types. Reordering the struct fields without changing the declaration would
 * make the GPU read the wrong bytes.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace aVoxelAct
{
    public struct VertexPositionNormalColor : IVertexType
    {
        public Vector3 m_sPosition;
        public Vector3 m_sNormal;
        public Color m_sColor;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(0, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            };

        /// <summary>
        /// Position sits at 0, the normal at 12 after one Vector3, and the colour at 24 after two;
        /// the struct's fields follow the same sequence.
        /// </summary>
        public static readonly VertexDeclaration VertexDecl = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(Marshal.SizeOf(typeof(Vector3)), VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(Marshal.SizeOf(typeof(Vector3))+Marshal.SizeOf(typeof(Vector3)), VertexElementFormat.Color, VertexElementUsage.Color, 0)
        );

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexDecl; }
        }

        /// <summary>
        /// 12 + 12 + 4 = 28 bytes per vertex, the same stride VertexDecl implies.
        /// </summary>
        public static int SizeInBytes
        {
            get
            {
                return Marshal.SizeOf(typeof(Vector3))
                       + Marshal.SizeOf(typeof(Vector3))
                       + Marshal.SizeOf(typeof(Color));
            }
        }

        public VertexPositionNormalColor(Vector3 sPosition, Vector3 sNormal, Color sColor)
        {
            m_sPosition = sPosition;
            m_sNormal = sNormal;
            m_sColor = sColor;
        }
    }
}
