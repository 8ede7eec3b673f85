/*
 * Draws 2D shapes with XNA through one shared BasicEffect and GraphicsDevice, both handed to the
 * constructor, which also makes the new object the instance that the static RS() returns. Most
 * rectangle helpers build four vertices at depth -0.1 in triangle-strip order. They call setMatrix
 * to load an identity view, the camera's orthographic projection and an identity or caller-given
 * world matrix. They then switch texturing on or off and pass the vertices to data, which applies
 * each pass of the effect's current technique and draws. Matrix and texture settings stay on the
 * shared effect between calls, so each helper sets them again before it draws. The dataVb variants
 * instead bind a vertex buffer made by createVb or elsewhere and draw from it.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace cyviLix
{
    /// <summary>render 2d
    /// 
    /// </summary>
    public class clskRender2d
    {
        /// <summary>Type
        /// </summary>
        public enum enmType
        {
            TYPE___PC,
            TYPE___PT,
            TYPE___PCT,

            /// <summary>
            /// TYPE___MAX comes after the three real entries, so its value, 3, equals their count.
            /// </summary>
            TYPE___MAX,
        };

        /// <summary>tSingletonInstance
        /// </summary>
        static clskRender2d tSingletonInstance;
        /// <summary>m_rcEffect
        /// </summary>
        Microsoft.Xna.Framework.Graphics.BasicEffect m_rcEffect;
        /// <summary>m_rcGraphicsDevice
        /// </summary>
        Microsoft.Xna.Framework.Graphics.GraphicsDevice m_rcGraphicsDevice;

        /// <summary>constructor
        /// </summary>
        /// <param name="cEffectI">BasicEffect</param>
        /// <param name="cDeviceI">GraphicsDevice</param>
        public clskRender2d(ref BasicEffect cEffectI, ref GraphicsDevice cDeviceI)
        {
            // Every construction overwrites the static instance, so RS() returns whichever object
            // was built last.
            tSingletonInstance = this;

            m_rcEffect = cEffectI;
            m_rcGraphicsDevice = cDeviceI;

            // With vertex colors on, BasicEffect multiplies each vertex color into the output, so
            // the Color arguments of the helpers below tint or fill the shape.
            m_rcEffect.VertexColorEnabled = true;
        }

        /// <summary>RenderSystem 2D Singleton
        /// </summary>
        public static clskRender2d RS()
        {
            // Checks that a constructor has run; what a failed check does is decided by
            // clskMisc.SUPER_ASSERT.
            clskMisc.SUPER_ASSERT( tSingletonInstance != null, 1409360674, "... not exsit Singleton");

            return tSingletonInstance;
        }

        /// <summary>データ描画
        /// </summary>
        /// <param name="primitiveType"></param>
        /// <param name="vertexData"></param>
        /// <param name="primitiveCount"></param>
        public void data<T>(PrimitiveType primitiveType, T[] vertexData, int primitiveCount) where T : struct, IVertexType
        {
            // primitiveCount counts primitives, not vertices: the helpers pass 4 vertices as a
            // TriangleStrip with count 2, giving triangles (0,1,2) and (1,2,3). Each pass must be
            // applied before its draw call so that its shader state is active.
            foreach (var pass in m_rcEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                m_rcGraphicsDevice.DrawUserPrimitives<T>(primitiveType, vertexData, 0, primitiveCount);
            }
        }

        /// <summary>データ描画 rcEffect
        /// </summary>
        /// <param name="primitiveType"></param>
        /// <param name="vertexData"></param>
        /// <param name="primitiveCount"></param>
        public void data<T>(PrimitiveType primitiveType, T[] vertexData, int primitiveCount, Effect rcEffect) where T : struct, IVertexType
        {
            // Only the caller's effect is applied here, so the matrices and texture that setMatrix
            // and setTexture put on the shared effect matter only if rcEffect is that same object.
            foreach (var pass in rcEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                m_rcGraphicsDevice.DrawUserPrimitives<T>(primitiveType, vertexData, 0, primitiveCount);
            }
        }

        /// <summary>データ描画 VertexBuffer
        /// </summary>
        /// <param name="ePrimitiveTypeI">描画タイプ</param>
        /// <param name="cVertexBufferI">VertexベクトルBuffer</param>
        /// <param name="s32PrimitiveCountI">vertexの数</param>
        public void dataVb(PrimitiveType ePrimitiveTypeI, VertexBuffer cVertexBufferI, int s32PrimitiveCountI)
        {
            // The buffer must be bound before the draw, because DrawPrimitives reads from the
            // bound buffer, starting at vertex 0.
            m_rcGraphicsDevice.SetVertexBuffer(cVertexBufferI);
            foreach (var pass in m_rcEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                m_rcGraphicsDevice.DrawPrimitives(ePrimitiveTypeI, 0, s32PrimitiveCountI);
            }
        }

        /// <summary>データ描画 VertexBuffer
        /// </summary>
        /// <param name="ePrimitiveTypeI">描画タイプ</param>
        /// <param name="cVertexBufferI">VertexベクトルBuffer</param>
        /// <param name="s32PrimitiveCountI">vertexの数</param>
        public void dataVb(PrimitiveType ePrimitiveTypeI, VertexBuffer cVertexBufferI, int s32PrimitiveCountI, Effect rcEffect )
        {
            // Same as the overload above, but the passes come from the caller's effect.
            m_rcGraphicsDevice.SetVertexBuffer(cVertexBufferI);
            foreach (var pass in rcEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                m_rcGraphicsDevice.DrawPrimitives(ePrimitiveTypeI, 0, s32PrimitiveCountI);
            }
        }

        /// <summary>データ描画 indexVB
        /// </summary>
        /// <param name="ePrimitiveTypeI">描画タイプ</param>
        /// <param name="rcVertexBufferI">VertexベクトルBuffer</param>
        /// <param name="s32PrimitiveCountI">vertexの数</param>
        /// <param name="s32VertexCountI">利用した三角形の数</param>
        public void dataVb_index(PrimitiveType ePrimitiveTypeI, VertexBuffer rcVertexBufferI, int s32PrimitiveCountI, int s32VertexCountI)
        {
            // Only the vertex buffer is bound here, so DrawIndexedPrimitives reads the index
            // buffer already set on the device. Base vertex, minimum index and start index are all
            // 0, and s32VertexCountI is passed as the number of vertices that the indices may
            // reach.
            m_rcGraphicsDevice.SetVertexBuffer(rcVertexBufferI);
            foreach (var pass in m_rcEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                m_rcGraphicsDevice.DrawIndexedPrimitives(ePrimitiveTypeI, 0, 0, s32VertexCountI, 0, s32PrimitiveCountI);
            }
        }

        /// <summary>データ描画 indexVB rcEffect
        /// </summary>
        /// <param name="ePrimitiveTypeI">描画タイプ</param>
        /// <param name="rcVertexBufferI">VertexベクトルBuffer</param>
        /// <param name="s32PrimitiveCountI">vertexの数</param>
        /// <param name="s32VertexCountI">利用した三角形の数</param>
        public void dataVb_index(PrimitiveType ePrimitiveTypeI, VertexBuffer rcVertexBufferI, int s32PrimitiveCountI, int s32VertexCountI, Effect rcEffect)
        {
            // Same as the overload above, but the passes come from the caller's effect.
            m_rcGraphicsDevice.SetVertexBuffer(rcVertexBufferI);
            foreach (var pass in rcEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                m_rcGraphicsDevice.DrawIndexedPrimitives(ePrimitiveTypeI, 0, 0, s32VertexCountI, 0, s32PrimitiveCountI);
            }
        }

        /// <summary>帯の描画(キャラクターを描画)
        /// </summary>
        /// <param name="s32xI">図形のＸ座標</param>
        /// <param name="s32yI">図形のＹ座標</param>
        /// <param name="s32wI">図形の幅</param>
        /// <param name="s32hI">図形の高さ</param>
        /// <param name="sCol">色</param>
        public void dataAll(int s32xI, int s32yI, int s32wI, int s32hI, Color sCol)
        { 
            // Corner order is top-left, top-right, bottom-left, bottom-right, which the strip
            // turns into two triangles covering the rectangle; e.g. x=10, y=20, w=30, h=40 gives
            // corners (10,20), (40,20), (10,60), (40,60).
            var vertexData = new[]
                {
                    new VertexPositionColor(new Vector3(s32xI, s32yI, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32xI+ s32wI, s32yI, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32xI, s32yI+ s32hI, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32xI+ s32wI, s32yI+ s32hI, -0.1f), sCol),
                };


            // resetTexture clears the texturing that an earlier textured call leaves on the shared
            // effect; with texturing on, these color-only vertices would not match what the effect
            // expects.
            setMatrix();

            resetTexture();
            data<VertexPositionColor>(PrimitiveType.TriangleStrip, vertexData, 2);
        }

        /// <summary>帯の描画(キャラクターを描画)
        /// </summary>
        /// <param name="s32xI">図形のＸ座標</param>
        /// <param name="s32yI">図形のＹ座標</param>
        /// <param name="s32wI">図形の幅</param>
        /// <param name="s32hI">図形の高さ</param>
        /// <param name="sCol">色</param>
        public void dataAll(int s32xI, int s32yI, int s32wI, int s32hI, Color sCol, Texture2D rcTexture2DI)
        {
            // The top edge samples v=0.01 instead of 0, so the topmost sliver of the texture is
            // not shown; the vertex color multiplies the texture colors.
            var vertexData = new[]
                {
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI, -0.1f), sCol, new Vector2(0, 0.01f)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI, -0.1f), sCol, new Vector2(1, 0.01f)),
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI+ s32hI, -0.1f), sCol, new Vector2(0, 1)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI+ s32hI, -0.1f), sCol, new Vector2(1, 1)),
                };


            setMatrix();
            setTexture(rcTexture2DI);

            data<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, vertexData, 2 );
        }

        /// <summary>帯の描画(キャラクターを描画)
        /// </summary>
        /// <param name="s32xI">図形のＸ座標</param>
        /// <param name="s32yI">図形のＹ座標</param>
        /// <param name="s32wI">図形の幅</param>
        /// <param name="s32hI">図形の高さ</param>
        public void dataAll(int s32xI, int s32yI, int s32wI, int s32hI, Texture2D rcTexture2DI)
        {
            // White vertex color multiplies by one, so the texture appears with its own colors.
            var vertexData = new[]
                {
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI, -0.1f), Color.White, new Vector2(0, 0.01f)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI, -0.1f), Color.White, new Vector2(1, 0.01f)),
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI+ s32hI, -0.1f), Color.White, new Vector2(0, 1)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI+ s32hI, -0.1f), Color.White, new Vector2(1, 1)),
                };


            setMatrix();
            setTexture(rcTexture2DI);

            data<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, vertexData, 2);
        }
        
        /// <summary>帯の描画(キャラクターを描画)
        /// </summary>
        /// <param name="s32xI">図形のＸ座標</param>
        /// <param name="s32yI">図形のＹ座標</param>
        /// <param name="s32wI">図形の幅</param>
        /// <param name="s32hI">図形の高さ</param>
        /// <param name="sCol">色</param>
        public void dataAll_ry(int s32xI, int s32yI, int s32wI, int s32hI, Color sCol, Texture2D rcTexture2DI)
        {
            // The v coordinates are swapped against dataAll: the top edge samples v=1 and the
            // bottom v=0.01, which draws the texture flipped vertically.
            var vertexData = new[]
                {
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI, -0.1f), sCol, new Vector2(0, 1)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI, -0.1f), sCol, new Vector2(1, 1)),
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI+ s32hI, -0.1f), sCol, new Vector2(0, 0.01f)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI+ s32hI, -0.1f), sCol, new Vector2(1, 0.01f)),
                };


            setMatrix();
            setTexture(rcTexture2DI);

            data<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, vertexData, 2);
        }
        
        /// <summary>帯の描画(キャラクターを描画)
        /// </summary>
        /// <param name="s32xI">図形のＸ座標</param>
        /// <param name="s32yI">図形のＹ座標</param>
        /// <param name="s32wI">図形の幅</param>
        /// <param name="s32hI">図形の高さ</param>
        /// <param name="sCol">色</param>
        public void dataAll(int s32xI, int s32yI, int s32wI, int s32hI, Color sCol, Texture2D rcTexture2DI, ref Matrix rsWorldI )
        {
            // Here the full 0..1 texture range is used, and the corner positions are in local
            // space that rsWorldI then moves, rotates or scales.
            var vertexData = new[]
                {
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI, -0.1f), sCol, new Vector2(0, 0)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI, -0.1f), sCol, new Vector2(1, 0)),
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI+ s32hI, -0.1f), sCol, new Vector2(0, 1)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI+ s32hI, -0.1f), sCol, new Vector2(1, 1)),
                };


            setMatrix(ref rsWorldI);
            setTexture(rcTexture2DI);

            data<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, vertexData, 2);
        }

        /// <summary>帯の描画(キャラクターを描画) 原点を中心
        /// </summary>
        /// <param name="s32wI">図形の幅</param>
        /// <param name="s32hI">図形の高さ</param>
        /// <param name="sCol">色</param>
        public void dataAll_c(int s32wI, int s32hI, Color sCol, Texture2D rcTexture2DI, ref Matrix rsWorldI)
        {
            int s32xI, s32yI;

            // Half the size is truncated toward zero: w=31 gives 15.5, then -15, so the quad spans
            // -15..16 around the origin that rsWorldI places.
            s32xI = -(int)(s32wI * 0.5f);
            s32yI = -(int)(s32hI * 0.5f);

            dataAll(s32xI, s32yI, s32wI, s32hI, sCol, rcTexture2DI, ref rsWorldI);
        }

        /// <summary>ライン描画 2個の点から
        /// </summary>
        /// <param name="s32x0I">始点Ｘ座標0</param>
        /// <param name="s32y0I">終点Ｙ座標0</param>
        /// <param name="s32x1I">始点Ｘ座標1</param>
        /// <param name="s32y1I">終点Ｙ座標1</param>
        /// <param name="sCol">色</param>
        public void dataAll_se(int s32x0I, int s32y0I, int s32x1I, int s32y1I, Color sCol)
        {
            // Builds an axis-aligned rectangle, not a thin line, with (x0,y0) and (x1,y1) as
            // opposite corners; e.g. (0,0) and (5,3) fill the 5 by 3 box.
            var vertexData = new[]
                {
                    new VertexPositionColor(new Vector3(s32x0I, s32y0I, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32x1I, s32y0I, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32x0I, s32y1I, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32x1I, s32y1I, -0.1f), sCol),
                };


            setMatrix();

            resetTexture();
            data<VertexPositionColor>(PrimitiveType.TriangleStrip, vertexData, 2);
        }

        /// <summary>4個の点から描画
        /// </summary>
        /// <param name="s32x0I">Ｘ座標0</param>
        /// <param name="s32y0I">Ｙ座標0</param>
        /// <param name="s32x1I">Ｘ座標1</param>
        /// <param name="s32y1I">Ｙ座標1</param>
        /// <param name="sCol">色</param>
        public void dataAll(int s32x0I, int s32y0I, int s32x1I, int s32y1I,
            int s32x2I, int s32y2I, int s32x3I, int s32y3I,
            Color sCol)
        {
            // The points go straight into the strip, forming triangles (p0,p1,p2) and (p1,p2,p3),
            // so to fill a quad p0 and p3 must be diagonally opposite corners.
            var vertexData = new[]
                {
                    new VertexPositionColor(new Vector3(s32x0I, s32y0I, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32x1I, s32y1I, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32x2I, s32y2I, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32x3I, s32y3I, -0.1f), sCol),
                };


            setMatrix();

            resetTexture();
            data<VertexPositionColor>(PrimitiveType.TriangleStrip, vertexData, 2);
        }

        /// <summary>帯の描画(キャラクターを描画) rcEffect
        /// </summary>
        /// <param name="s32xI">図形のＸ座標</param>
        /// <param name="s32yI">図形のＹ座標</param>
        /// <param name="s32wI">図形の幅</param>
        /// <param name="s32hI">図形の高さ</param>
        /// <param name="sCol">色</param>
        public void dataAll(int s32xI, int s32yI, int s32wI, int s32hI, Color sCol, Effect rcEffect )
        {
            var vertexData = new[]
                {
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI, -0.1f), sCol, new Vector2(0, 0)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI, -0.1f), sCol, new Vector2(1, 0)),
                    new VertexPositionColorTexture(new Vector3(s32xI, s32yI+ s32hI, -0.1f), sCol, new Vector2(0, 1)),
                    new VertexPositionColorTexture(new Vector3(s32xI+ s32wI, s32yI+ s32hI, -0.1f), sCol, new Vector2(1, 1)),
                };

            
            // setMatrix and the TextureEnabled line change only the shared effect, while drawing
            // uses rcEffect, so the caller's effect must carry its own matrices and texture unless
            // it is the shared effect.
            setMatrix();

            m_rcEffect.TextureEnabled = true;

            data<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, vertexData, 2, rcEffect);
        }

        /// <summary>帯の描画(キャラクターを描画) rcEffect
        /// </summary>
        /// <param name="s32xI">図形のＸ座標</param>
        /// <param name="s32yI">図形のＹ座標</param>
        /// <param name="s32wI">図形の幅</param>
        /// <param name="s32hI">図形の高さ</param>
        public void dataAll(int s32xI, int s32yI, int s32wI, int s32hI, Effect rcEffect)
        {
            // These vertices carry position and texture coordinates but no color, so rcEffect must
            // accept that layout.
            var vertexData = new[]
                {
                    new VertexPositionTexture(new Vector3(s32xI, s32yI, -0.1f), new Vector2(0, 0)),
                    new VertexPositionTexture(new Vector3(s32xI + s32wI, s32yI, -0.1f), new Vector2(1, 0)),
                    new VertexPositionTexture(new Vector3(s32xI, s32yI + s32hI, -0.1f), new Vector2(0, 1)),
                    new VertexPositionTexture(new Vector3(s32xI + s32wI, s32yI + s32hI, -0.1f), new Vector2(1, 1)),
                };


            setMatrix();

            m_rcEffect.TextureEnabled = true;

            data<VertexPositionTexture>(PrimitiveType.TriangleStrip, vertexData, 2, rcEffect);
        }

        public void createVb< T>(T[] asVertexDataI, 
            Type vertexType,
            out VertexBuffer cVertexBufferO) where T : struct
        {
            // The buffer holds exactly asVertexDataI.Length vertices laid out as vertexType
            // describes. WriteOnly lets the device place it where reading back is not supported.
            // The caller owns the returned buffer.
            cVertexBufferO = new VertexBuffer(m_rcGraphicsDevice,
                vertexType,
                asVertexDataI.Length,
                BufferUsage.WriteOnly);

            cVertexBufferO.SetData<T>(asVertexDataI);
        }


        public void setMatrix()
        {
            //座標系
            m_rcEffect.View = Matrix.Identity;
            // Projection comes from the camera's singleton, so a clskCamera must exist before any
            // helper that calls setMatrix runs.
            m_rcEffect.Projection = clskCamera.RS().sOrthoMtx;
            // With identity view and world, vertex coordinates go straight into the orthographic
            // projection, so helpers pass screen-space values.
            m_rcEffect.World = Matrix.Identity;
        }
        public void setMatrix(ref Matrix rsWorldI)
        {
            //座標系
            m_rcEffect.View = Matrix.Identity;
            m_rcEffect.Projection = clskCamera.RS().sOrthoMtx;
            // rsWorldI is copied into the effect, so later changes to the caller's matrix take
            // effect only after setMatrix is called again.
            m_rcEffect.World = rsWorldI;
        }
        public void setWorldMatrix( Matrix rsWorldI)
        {
            // Only World changes; View and Projection keep whatever the last setMatrix call
            // loaded.
            m_rcEffect.World = rsWorldI;
        }

        public void setTexture(Texture2D cTexture2DI) 
        {
            // Texturing stays on for every later draw with the shared effect until resetTexture
            // runs.
            m_rcEffect.TextureEnabled = true;
            m_rcEffect.Texture = cTexture2DI;
        }
        public void resetTexture()
        {
            // Only the flag is cleared; the last texture stays assigned and is used again when
            // TextureEnabled is set back on.
            m_rcEffect.TextureEnabled = false;
        }

        /// <summary>赤く薄めの四角の描画
        /// </summary>
        /// <param name="s32xI"></param>
        /// <param name="s32yI"></param>
        /// <param name="s32wI"></param>
        /// <param name="s32hI"></param>
        public void renderAkawaku(int s32xI, int s32yI, int s32wI, int s32hI)
        {
            // Components are bytes: a dark red at alpha 150 of 255. Whether it draws see-through
            // depends on the device's blend state, which this method does not set.
            Color sCol = new Color(30, 0, 0, 150);

            var vertexData = new[]
                {
                    new VertexPositionColor(new Vector3(s32xI, s32yI, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32xI+ s32wI, s32yI, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32xI, s32yI+ s32hI, -0.1f), sCol),
                    new VertexPositionColor(new Vector3(s32xI+ s32wI, s32yI+ s32hI, -0.1f), sCol),
                };


            setMatrix();

            resetTexture();
            data<VertexPositionColor>(PrimitiveType.TriangleStrip, vertexData, 2);
        }
    }
}
