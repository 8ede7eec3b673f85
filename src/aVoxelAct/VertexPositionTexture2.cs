/*
 * Defines an interleaved vertex with a position and two texture coordinate sets, for XNA vertex
 * buffers. The two sets are told apart by usage index 0 and 1. The GPU reads the vertex through
 * VertexDecl, whose offsets are built from Marshal.SizeOf of the preceding types, so the field
 * order here must match the declaration.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace aVoxelAct
{
    public struct VertexPositionTexture2 : IVertexType
    {
        public Vector3 m_sPosition;
        public Vector2 m_sTextureCoordinate0;       /* texture座標_0 */
        public Vector2 m_sTextureCoordinate1;       /* texture座標_1 */

        public static readonly VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1),
            };

        /// <summary>
        /// Position sits at 0, the first texture set at 12 after the Vector3, and the second at 20
        /// after one more 8-byte Vector2.
        /// </summary>
        public static readonly VertexDeclaration VertexDecl = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(Marshal.SizeOf(typeof(Vector3)), VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(Marshal.SizeOf(typeof(Vector3)) + Marshal.SizeOf(typeof(Vector2)), VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1)
        );

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexDecl; }
        }

        /// <summary>
        /// 12 + 8 + 8 = 28 bytes per vertex, matching VertexDecl's layout.
        /// </summary>
        public static int SizeInBytes
        {
            get
            {
                return Marshal.SizeOf(typeof(Vector3))
                          + Marshal.SizeOf(typeof(Vector2))
                          + Marshal.SizeOf(typeof(Vector2));
            }
        }

        public VertexPositionTexture2(Vector3 sPosition, Vector2 sTextureCoordinate0, Vector2 sTextureCoordinate1)
        {
            m_sPosition = sPosition;
            m_sTextureCoordinate0 = sTextureCoordinate0;
            m_sTextureCoordinate1 = sTextureCoordinate1;
        }
    }
}
