/*
 * Uses a DynamicVertexBuffer as a ring. Each SetData call writes after the previous one and
 * returns the start index to draw from, and wraps to index 0 when the data would pass
 * maxElementCount.
 */
using Microsoft.Xna.Framework.Graphics;

namespace aVoxelAct
{
    public class clsWritableVertexBuffer<T> where T : struct
    {
        public DynamicVertexBuffer VertexBuffer
        {
            get { return this.vb; }
        }

        private DynamicVertexBuffer vb;
        private int currentPosition;
        private int maxElementCount;

        public clsWritableVertexBuffer( GraphicsDevice device , int maxElementCount )
        {
            this.vb = new DynamicVertexBuffer( device , typeof( T ) , maxElementCount , BufferUsage.None );
            this.maxElementCount = maxElementCount;
        }

        public int WriteData( T[] vertices )
        {
            return this.SetData( vertices , 0 , vertices.Length );
        }

        /// <summary>
        /// DynamicVertexBufferに頂点配列をセットする。途中セットの場合、FIFOのように前に詰めて追加を行う。
        /// </summary>
        /// <param name="vertices">頂点配列</param>
        /// <returns>開始時のオフセット位置</returns>
        public int SetData( T[] vertices , int startIndex , int elementCount )
        {
            int pos = this.currentPosition;
            SetDataOptions sdo = SetDataOptions.NoOverwrite;

            // For example, with room for 100 and 90 in use, writing 20 restarts at 0 with Discard,
            // so earlier contents are dropped. Otherwise NoOverwrite promises that earlier data
            // stays untouched.
            if( pos + elementCount > this.maxElementCount )
            {
                pos = 0;
                sdo = SetDataOptions.Discard;
            }

            int vertexStride = VertexBuffer.VertexDeclaration.VertexStride;

            // The offset is in bytes, so the element position is multiplied by the stride.
            this.vb.SetData<T>( pos * vertexStride , vertices , startIndex , elementCount , vertexStride , sdo );

            this.currentPosition = pos + elementCount;

            return pos;
        }
    }
}
