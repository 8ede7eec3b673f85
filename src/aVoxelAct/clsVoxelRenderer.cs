/*
 * Bakes a list of blocks into one mesh of coloured cubes so the whole set draws with a single
 * indexed call. The constructor sizes the vertex array at 24 vertices per block and fills it
 * through updateVb. It then builds a matching 16-bit index array by repeating the cube's 36
 * indices with a 24-vertex offset per block. updateVb can run again to rebuild the vertex buffer
 * from the list. render and renderOrtho bind both buffers, set the effect's world and
 * world-view-projection matrices from the camera, and draw every triangle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace aVoxelAct
{

    public class clsVoxelRenderer
    {
        private const int MAX_OPT_BLOCKS = 175;
        private const float DRAW_W = 1f;//ブロック幅
        private const float DRAW_H = 1f;
        private const float DRAW_Z = 1f;
        private const float DRAW_W_h = 0.5f;
        private const float DRAW_H_h = 0.5f;
        private const float DRAW_Z_h = 0.5f;

        /// <summary>
        /// The same unit cube as the game's shared block mesh: 24 vertices, four per face with that
        /// face's outward normal, corners at ±0.5.
        /// </summary>
        static readonly VertexPositionNormal[] t_sVertices_PN = new VertexPositionNormal[]
        {

//			- +
//			+ +
//			- -
//			+ -
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 0.0f, 1.0f)),
				new VertexPositionNormal(new Vector3(+DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 0.0f, 1.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 0.0f, 1.0f)),
				new VertexPositionNormal(new Vector3(+DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 0.0f, 1.0f)),

//			+ +
//			- +
//			+ -
//			- -
				new VertexPositionNormal(new Vector3(+DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 0.0f, -1.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 0.0f, -1.0f)),
				new VertexPositionNormal(new Vector3(+DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 0.0f, -1.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 0.0f, -1.0f)),

//			- +
//			- +
//			- -
//			- -
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(-1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(-1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(-1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(-1.0f, 0.0f, 0.0f)),
			
//			+ +
//			+ +
//			+ -
//			+ -
				new VertexPositionNormal(new Vector3(DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(1.0f, 0.0f, 0.0f)),

//			- +
//			+ +
//			- +
//			+ +
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 1.0f, 0.0f)),

//			- -
//			+ -
//			- -
//			+ -
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, -1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, -1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, -1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, -1.0f, 0.0f)),
        };


        /// <summary>
        /// Per-block indices, two clockwise triangles per face; the constructor adds each block's
        /// vertex offset to these.
        /// </summary>
        static readonly short[] t_Indices_block = new short[]
        {
				0, 1, 2,
				1, 3, 2,
				4, 5, 6,
				5, 7, 6,
				8, 9, 10,
				9, 11, 10,
				12, 13, 14,
				13, 15, 14,
				16, 17, 18,
				17, 19, 18,
				20, 21, 22,
				21, 23, 22
        };



        private const int m_s32VertexNum_block = 36;


        GraphicsDevice m_rcGraphicsDevice;
        Effect m_rcEffect;
        clsCamera m_rcCamera;
        VertexBuffer m_cVb_voxel;
        VertexPositionNormalColor[] m_sVertices_voxel_list;
        int m_s32Vertices;
        int m_s32Primitives;
        IndexBuffer m_cIndexBuffer_voxel;
        short[] m_s16Indices_voxel;

        public clsVoxelRenderer(ref List<clsSetBlock> rsSetBlockList)
        {
            m_rcGraphicsDevice = cyviLix.clskSys.RS().cGraphicsDevice;
            m_rcEffect = cyviLix.clskSys.RS().cEffect;
            m_rcCamera = clsCamera.RS();

            //各頂点を生成
            {
                // Allocated only here, with the list's count at construction; updateVb writes into
                // this array without resizing it, so later calls need a list no longer than this
                // one.
                int s32Vertices = rsSetBlockList.Count * t_sVertices_PN.Length;
                m_sVertices_voxel_list = new VertexPositionNormalColor[s32Vertices];
                updateVb(ref rsSetBlockList);
            }

            //インデックスを更新
            {
                // Example: 2 blocks give 72 indices, 48 vertices and 24 triangles, and the second
                // block's indices run from 24 to 47.
                int s32Indices = rsSetBlockList.Count * t_Indices_block.Length;
                m_s32Vertices = rsSetBlockList.Count * t_sVertices_PN.Length;
                m_s32Primitives = s32Indices / 3;
                m_cIndexBuffer_voxel = new IndexBuffer(m_rcGraphicsDevice,
                    typeof(short), s32Indices, BufferUsage.WriteOnly);
                // idx walks the flat index array, while the short vertex offset below grows by 24
                // per block. Indices fit a short only while the last block's offset plus 23 is at
                // most 32767, which allows up to 1365 blocks.
                int idx = 0;
                //vertexオフセットとして使う
                short s16VertexOffset = 0;
                m_s16Indices_voxel = new short[s32Indices];

                foreach (clsSetBlock cWork in rsSetBlockList)
                {
                    //各インデックスを格納
                    foreach (short wIndex in t_Indices_block)
                    {
                        m_s16Indices_voxel[idx++] = (short)(wIndex + s16VertexOffset);
                    }

                    //vertexバッファのオフセットを足しこむ
                    s16VertexOffset += (short)(t_sVertices_PN.Length);
                }
                // Confirms the loops wrote exactly count × 36 entries before the array is
                // uploaded.
                cyviLix.clskMisc.SUPER_ASSERT(s32Indices == idx, 0x87459934, "voxel index array size err");
                m_cIndexBuffer_voxel.SetData(m_s16Indices_voxel);
            }


        }

        public void updateVb(ref List<clsSetBlock> rsSetBlockList)
        {
            // Disposes the previous GPU buffer before a new one is created, so each rebuild
            // releases the last one.
            if (m_cVb_voxel != null)
            {
                m_cVb_voxel.Dispose();
            }
            int s32Work = rsSetBlockList.Count * t_sVertices_PN.Length;
            //各頂点を格納,回転がある場合は別関数に差し替えればいいだけなので例外も許可する
            int idx = 0;
            Color cWorkColor;
            foreach (clsSetBlock cWork in rsSetBlockList)
            {
                // One colour per block, converted once and copied into all 24 of its vertices.
                cWorkColor = new Color(cWork.m_sColor);
                // Each cube corner is scaled, then moved to the block's position, so with scale 2
                // a block at (3,0,0) spans 2 to 4 on x; normals are copied unscaled.
                foreach (VertexPositionNormal sWork in t_sVertices_PN)
                {
                    //ローカル座標だからoffsetも足してやる
                    m_sVertices_voxel_list[idx].m_sPosition = sWork.m_sPosition * cWork.m_sScale + cWork.m_sPos;
                    //法線
                    m_sVertices_voxel_list[idx].m_sNormal = sWork.m_sNormal;
                    //カラー
                    m_sVertices_voxel_list[idx].m_sColor = cWorkColor;
                    idx++;
                }
            }
            // Checks that exactly count × 24 vertices were written before the upload.
            cyviLix.clskMisc.SUPER_ASSERT(s32Work == idx, 0x87459933, "voxel vertex array size err");
            //頂点を更新
            cyviLix.clskRender3d.RS().createVb<VertexPositionNormalColor>(m_sVertices_voxel_list,
                typeof(VertexPositionNormalColor), out m_cVb_voxel);

        }

        /// <summary>
        /// Binds the baked buffers and passes the given world matrix, and its product with the
        /// camera's view-projection, to the effect. It then applies pass 0 and draws all
        /// m_s32Primitives triangles from index 0 with no base-vertex offset.
        /// </summary>
        public void render(ref Matrix rsMatrix0)
        {

            m_rcGraphicsDevice.Indices = m_cIndexBuffer_voxel;
            m_rcGraphicsDevice.SetVertexBuffer(m_cVb_voxel);

            m_rcEffect.Parameters["g_mWorld"].SetValue(rsMatrix0);
            m_rcEffect.Parameters["g_mWorldViewProjection"].SetValue(rsMatrix0 * m_rcCamera.m_sViewPersMtx);
            m_rcEffect.CurrentTechnique.Passes[0].Apply();
            m_rcGraphicsDevice.DrawIndexedPrimitives(
            PrimitiveType.TriangleList,
            0,//0はIndex Buffer 内の頂点0として扱われる、2でもオフセットすごい効く 
            0,//最小はたぶん0
            m_s32Vertices,
            0,
            m_s32Primitives);

        }
        /// <summary>
        /// Identical to render except that the camera's orthographic matrix takes the place of the
        /// perspective view-projection.
        /// </summary>
        public void renderOrtho(ref Matrix rsMatrix0)
        {

            m_rcGraphicsDevice.Indices = m_cIndexBuffer_voxel;
            m_rcGraphicsDevice.SetVertexBuffer(m_cVb_voxel);

            m_rcEffect.Parameters["g_mWorld"].SetValue(rsMatrix0);
            m_rcEffect.Parameters["g_mWorldViewProjection"].SetValue(rsMatrix0 * m_rcCamera.sOrthoMtx);
            m_rcEffect.CurrentTechnique.Passes[0].Apply();
            m_rcGraphicsDevice.DrawIndexedPrimitives(
            PrimitiveType.TriangleList,
            0,//0はIndex Buffer 内の頂点0として扱われる、2でもオフセットすごい効く 
            0,//最小はたぶん0
            m_s32Vertices,
            0,
            m_s32Primitives);

        }
    };

}//end of aVoxelAct
