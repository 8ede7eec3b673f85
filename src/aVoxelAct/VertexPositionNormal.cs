/*
 * Defines a vertex holding a position and a normal for XNA vertex buffers, described to the GPU by
 * VertexDecl. The normal's offset equals the size of the position, so the two fields must stay in
 * this order.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace aVoxelAct
{
    public struct VertexPositionNormal : IVertexType
    {
        public Vector3 m_sPosition;
        public Vector3 m_sNormal;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            };

        public static readonly VertexDeclaration VertexDecl = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(Marshal.SizeOf(typeof(Vector3)), VertexElementFormat.Vector3, VertexElementUsage.Normal, 0)
        );

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexDecl; }
        }

        public static int SizeInBytes
        {
            // Two Vector3 values of 12 bytes each give a 24-byte vertex, with the normal starting
            // at offset 12.
            get { return Marshal.SizeOf(typeof(Vector3))
                       + Marshal.SizeOf(typeof(Vector3)); }
        }

        public VertexPositionNormal(Vector3 sPosition, Vector3 sNormal)
        {
            m_sPosition = sPosition;
            m_sNormal = sNormal;
        }
    }
}
