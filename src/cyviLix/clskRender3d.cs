/*
 * Keeps one BasicEffect and GraphicsDevice, both handed in at construction, and registers the
 * instance as a static singleton that RS() returns. Callers first put state on that shared effect:
 * view and projection come from the camera singleton, and the world matrix is either identity or
 * supplied by the caller. Texture use is switched on and off through the same effect. The draw
 * methods then walk the passes of the current technique, applying each pass before drawing from a
 * user array or a vertex buffer. The dataAll helpers build a four-vertex triangle strip quad or a
 * two-vertex line list and route it through data, so effect state left by one call carries into
 * the next.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace cyviLix
{
   //*--------------------------------------------------------------
   //*
   //*--------------------------------------------------------------
   public class clskRender3d
   {
      public enum enmType
      {
         TYPE___PC,
         TYPE___PCT,
         TYPE___MAX,
      }

      private static clskRender3d tSingletonInstance;

      /// <summary>
      /// Shared by every draw method that takes no Effect argument; matrix and texture changes made
      /// here persist until overwritten.
      /// </summary>
      public BasicEffect m_rcEffect = null;

      private GraphicsDevice m_rcGraphicsDevice;

      //* データ作成
      public clskRender3d(ref BasicEffect cEffectI, ref GraphicsDevice cDeviceI)
      {
         //*singleton登録
         tSingletonInstance = this;
         //*効果を設定。
         m_rcEffect = cEffectI;
         //*device
         m_rcGraphicsDevice = cDeviceI;

         // Both switches start on, so a draw made before any setTexture or resetTexture call
         // samples whatever texture the effect already holds.
         m_rcEffect.VertexColorEnabled = true;
         m_rcEffect.TextureEnabled = true;
      }

      //*
      public static clskRender3d RS()
      {
         // Reached before the constructor has run, the assert condition is false; the method still
         // returns the stored reference.
         clskMisc.SUPER_ASSERT((tSingletonInstance != null), 1409360701u, "... not exsit Singleton");
         return tSingletonInstance;
      }


      /// <summary>
      /// The buffer is sized to the array length in elements and filled from element 0. vertexType
      /// is passed straight to the VertexBuffer constructor, so it has to describe the same layout
      /// as T. WriteOnly usage means the data is not meant to be read back.
      /// </summary>
      public void createVb<T>(T[] asVertexData_i, Type vertexType, out VertexBuffer cVertexBuffer_o) where T : struct
      {
         cVertexBuffer_o = new VertexBuffer(m_rcGraphicsDevice, vertexType, asVertexData_i.Length, BufferUsage.WriteOnly);
         cVertexBuffer_o.SetData<T>(asVertexData_i);
      }

      //*
      public void setMatrix()
      {
         // Identity world means vertex positions passed to the draw methods are used directly as
         // world coordinates.
         m_rcEffect.View = clskCamera.RS().sViewMtx;
         m_rcEffect.Projection = clskCamera.RS().sPerspectiveMtx;
         m_rcEffect.World = Matrix.Identity;
      }

      //*
      public void setMatrix(ref Matrix rsWorldI)
      {
         m_rcEffect.View = clskCamera.RS().sViewMtx;
         m_rcEffect.Projection = clskCamera.RS().sPerspectiveMtx;
         m_rcEffect.World = rsWorldI;
      }

      /// <summary>
      /// Only the world matrix changes; view and projection keep whatever the last setMatrix call
      /// set.
      /// </summary>
      public void setWorldMatrix(ref Matrix rsWorldI)
      {
         m_rcEffect.World = rsWorldI;
      }

      public void setMatrix(Matrix sWorldI)
      {
         m_rcEffect.View = clskCamera.RS().sViewMtx;
         m_rcEffect.Projection = clskCamera.RS().sPerspectiveMtx;
         m_rcEffect.World = sWorldI;
      }

      public void setTexture(Texture2D rcTexture2DI)
      {
         m_rcEffect.TextureEnabled = true;
         m_rcEffect.Texture = rcTexture2DI;
      }

      /// <summary>
      /// Re-enables sampling without replacing the texture, so the texture last given to setTexture
      /// is used again.
      /// </summary>
      public void setTexture()
      {
         m_rcEffect.TextureEnabled = true;
      }

      public void resetTexture()
      {
         m_rcEffect.TextureEnabled = false;
      }

      //*ポリゴンサイズとスプライトの配列。
      public void data<T>(PrimitiveType primitiveType, T[] vertexData, int primitiveCount) where T : struct, IVertexType
      {
         // primitiveCount is in primitives, not vertices: a TriangleStrip of n vertices gives n-2
         // triangles, and a LineList gives n/2 lines. Each pass must be applied before its draw
         // call so that the pass's shader state is active.
         foreach (EffectPass EP in this.m_rcEffect.CurrentTechnique.Passes)
         {
            EP.Apply();
            m_rcGraphicsDevice.DrawUserPrimitives<T>(primitiveType, vertexData, 0, primitiveCount);
         }
      }

      /// <summary>
      /// Uses the caller's effect instead of m_rcEffect, so none of the matrix or texture setters
      /// here affect it; its parameters must be set by the caller.
      /// </summary>
      public void data<T>(PrimitiveType primitiveType, T[] vertexData, int primitiveCount, Effect rcEffect) where T : struct, IVertexType
      {
         foreach (EffectPass EP in rcEffect.CurrentTechnique.Passes)
         {
            EP.Apply();
            m_rcGraphicsDevice.DrawUserPrimitives<T>(primitiveType, vertexData, 0, primitiveCount);
         }
      }

      public void dataVb(PrimitiveType ePrimitiveTypeI, VertexBuffer cVertexBufferI, int s32PrimitiveCountI)
      {
         // The buffer stays bound on the device after the call. Drawing starts at vertex 0.
         m_rcGraphicsDevice.SetVertexBuffer(cVertexBufferI);
         foreach (EffectPass EP in this.m_rcEffect.CurrentTechnique.Passes)
         {
            EP.Apply();
            m_rcGraphicsDevice.DrawPrimitives(ePrimitiveTypeI, 0, s32PrimitiveCountI);
         }
      }

      public void dataVb(PrimitiveType ePrimitiveTypeI, VertexBuffer cVertexBufferI, int s32PrimitiveCountI, Effect rcEffect)
      {
         m_rcGraphicsDevice.SetVertexBuffer(cVertexBufferI);
         foreach (EffectPass EP in rcEffect.CurrentTechnique.Passes)
         {
            EP.Apply();
            m_rcGraphicsDevice.DrawPrimitives(ePrimitiveTypeI, 0, s32PrimitiveCountI);
         }
      }

      /// <summary>
      /// For each pass, the same primitive count is drawn repeatedly, starting at vertex 0 and
      /// advancing by s32OffsetCount until the start reaches s32MaxCount. For example, an offset of
      /// 4 and a max of 12 draws from vertices 0, 4 and 8. Because the loop is do-while, one draw
      /// always happens even when s32MaxCount is 0 or less. The loop only ends if s32OffsetCount is
      /// positive.
      /// </summary>
      public void dataVb(PrimitiveType ePrimitiveTypeI, VertexBuffer cVertexBufferI, int s32PrimitiveCountI, int s32OffsetCount, int s32MaxCount, Effect rcEffect)
      {
         m_rcGraphicsDevice.SetVertexBuffer(cVertexBufferI);
         foreach (EffectPass EP in rcEffect.CurrentTechnique.Passes)
         {
            EP.Apply();

            int s32StartPoint = 0;
            do
            {
               m_rcGraphicsDevice.DrawPrimitives(ePrimitiveTypeI, s32StartPoint, s32PrimitiveCountI);
               s32StartPoint += s32OffsetCount;
            } while (s32StartPoint < s32MaxCount);
         }
      }

      public void dataVb_index(PrimitiveType ePrimitiveTypeI, VertexBuffer rcVertexBufferI, int s32PrimitiveCountI, int s32VertexCountI)
      {
         // Only the vertex buffer is bound here. DrawIndexedPrimitives reads from whatever index
         // buffer the device already has, starting at index 0 with base vertex 0.
         m_rcGraphicsDevice.SetVertexBuffer(rcVertexBufferI);
         foreach (EffectPass EP in this.m_rcEffect.CurrentTechnique.Passes)
         {
            EP.Apply();
            m_rcGraphicsDevice.DrawIndexedPrimitives(ePrimitiveTypeI, 0, 0, s32VertexCountI, 0, s32PrimitiveCountI);
         }
      }

      public void dataVb_index(PrimitiveType ePrimitiveTypeI, VertexBuffer rcVertexBufferI, int s32PrimitiveCountI, int s32VertexCountI, Effect rcEffect)
      {
         m_rcGraphicsDevice.SetVertexBuffer(rcVertexBufferI);
         foreach (EffectPass EP in rcEffect.CurrentTechnique.Passes)
         {
            EP.Apply();
            m_rcGraphicsDevice.DrawIndexedPrimitives(ePrimitiveTypeI, 0, 0, s32VertexCountI, 0, s32PrimitiveCountI);
         }
      }

      //*全機能 色付き板ポリ描画。
      public void dataAll(float f32xI, float f32yI, float f32zI, float f32wI, float f32hI, Color sCol)
      {

         // The quad is centred on (x, y) in the plane z, and the half extents place the corners.
         // For example, x=0, y=0, w=2, h=4 gives corners (-1,2), (1,2), (-1,-2) and (1,-2).
         float f32w2 = f32wI / 2;
         float f32h2 = f32hI / 2;

         // The corners go top-left, top-right, bottom-left, bottom-right. In a strip, this order
         // makes the two triangles 0-1-2 and 1-2-3, which together cover the rectangle.
         VertexPositionColor[] asVertexData =
         {
         new VertexPositionColor( new Vector3(f32xI-f32w2, f32yI+f32h2, f32zI), sCol),
         new VertexPositionColor( new Vector3(f32xI+f32w2, f32yI+f32h2, f32zI), sCol),
         new VertexPositionColor( new Vector3(f32xI-f32w2, f32yI-f32h2, f32zI), sCol),
         new VertexPositionColor( new Vector3(f32xI+f32w2, f32yI-f32h2, f32zI), sCol),
        };

         setMatrix();
         resetTexture();
         // 4/2 evaluates to 2, which is the triangle count of a four-vertex strip (4 - 2).
         data(PrimitiveType.TriangleStrip, asVertexData, (4 / 2));
      }

      public void dataAll(float f32xI, float f32yI, float f32zI, float f32wI, float f32hI, Color sCol, ref Matrix rsMatrix)
      {

         float f32w2 = f32wI / 2;
         float f32h2 = f32hI / 2;

         VertexPositionColor[] asVertexData =
         {
         new VertexPositionColor( new Vector3(f32xI-f32w2, f32yI+f32h2, f32zI), sCol),
         new VertexPositionColor( new Vector3(f32xI+f32w2, f32yI+f32h2, f32zI), sCol),
         new VertexPositionColor( new Vector3(f32xI-f32w2, f32yI-f32h2, f32zI), sCol),
         new VertexPositionColor( new Vector3(f32xI+f32w2, f32yI-f32h2, f32zI), sCol),
        };

         // The caller's matrix becomes the world transform, so the centre and size are given in
         // that matrix's local space.
         setMatrix(ref rsMatrix);
         resetTexture();
         data(PrimitiveType.TriangleStrip, asVertexData, (4 / 2));
      }

      //*全機能 板ポリ描画。
      public void dataAll(float f32xI, float f32yI, float f32zI, float f32wI, float f32hI, Color sCol, Texture2D rcTexture2DI)
      {

         float f32w2 = f32wI / 2;
         float f32h2 = f32hI / 2;

         // UV (0,0) sits on the +y, -x corner and (1,1) on the -y, +x corner, so the texture's top
         // row maps to the higher y edge.
         VertexPositionColorTexture[] asVertexData =
         {
         new VertexPositionColorTexture( new Vector3(f32xI-f32w2, f32yI+f32h2, f32zI), sCol, new Vector2(0, 0)),
         new VertexPositionColorTexture( new Vector3(f32xI+f32w2, f32yI+f32h2, f32zI), sCol, new Vector2(1, 0)),
         new VertexPositionColorTexture( new Vector3(f32xI-f32w2, f32yI-f32h2, f32zI), sCol, new Vector2(0, 1)),
         new VertexPositionColorTexture( new Vector3(f32xI+f32w2, f32yI-f32h2, f32zI), sCol, new Vector2(1, 1)),
        };

         setMatrix();
         setTexture(rcTexture2DI);
         data(PrimitiveType.TriangleStrip, asVertexData, (4 / 2));
      }

      //*全機能 色付き板ポリ描画(xz)。
      public void dataAll(float f32x0I, float f32y0I, float f32z0I, float f32x1I, float f32y1I, float f32z1I, Color sCol)
      {

         // The first edge spans x0 to x1 at (y0, z0) and the second spans the same x range at (y1,
         // z1). When y0 equals y1, the quad lies flat in the xz plane; otherwise it tilts between
         // the two edges.
         VertexPositionColor[] asVertexData =
         {
         new VertexPositionColor( new Vector3(f32x0I, f32y0I, f32z0I), sCol),
         new VertexPositionColor( new Vector3(f32x1I, f32y0I, f32z0I), sCol),
         new VertexPositionColor( new Vector3(f32x0I, f32y1I, f32z1I), sCol),
         new VertexPositionColor( new Vector3(f32x1I, f32y1I, f32z1I), sCol),
        };

         setMatrix();
         resetTexture();
         data(PrimitiveType.TriangleStrip, asVertexData, (4 / 2));
      }

      //*全機能 色付き板ポリ描画(xz)。
      public void dataAll(float f32x0I, float f32y0I, float f32z0I, float f32x1I, float f32y1I, float f32z1I, Color sCol, Texture2D rcTexture2DI)
      {

         VertexPositionColorTexture[] asVertexData =
         {
         new VertexPositionColorTexture( new Vector3(f32x0I, f32y0I, f32z0I), sCol, new Vector2(0, 0)),
         new VertexPositionColorTexture( new Vector3(f32x1I, f32y0I, f32z0I), sCol, new Vector2(1, 0)),
         new VertexPositionColorTexture( new Vector3(f32x0I, f32y1I, f32z1I), sCol, new Vector2(0, 1)),
         new VertexPositionColorTexture( new Vector3(f32x1I, f32y1I, f32z1I), sCol, new Vector2(1, 1)),
        };

         setMatrix();
         setTexture(rcTexture2DI);
         data(PrimitiveType.TriangleStrip, asVertexData, (4 / 2));
      }

      //*全機能 任意頂点で色付き板ポリ描画。
      public void dataAll(float f32x0I, float f32y0I, float f32z0I, float f32x1I, float f32y1I, float f32z1I,
                          float f32x2I, float f32y2I, float f32z2I, float f32x3I, float f32y3I, float f32z3I, Color sCol)
      {

         // Because the vertices form a strip, the triangles are 0-1-2 and 1-2-3. Vertices 0 and 3
         // are therefore opposite corners, not consecutive points around the outline.
         VertexPositionColor[] asVertexData =
         {
         new VertexPositionColor( new Vector3(f32x0I, f32y0I, f32z0I), sCol),
         new VertexPositionColor( new Vector3(f32x1I, f32y1I, f32z1I), sCol),
         new VertexPositionColor( new Vector3(f32x2I, f32y2I, f32z2I), sCol),
         new VertexPositionColor( new Vector3(f32x3I, f32y3I, f32z3I), sCol),
        };

         setMatrix();
         resetTexture();
         data(PrimitiveType.TriangleStrip, asVertexData, (4 / 2));
      }

      //*線分描画。
      public void dataAll_line(float f32x0I, float f32y0I, float f32z0I, float f32x1I, float f32y1I, float f32z1I, Color sCol)
      {

         VertexPositionColor[] asVertexData =
         {
         new VertexPositionColor( new Vector3(f32x0I, f32y0I, f32z0I), sCol),
         new VertexPositionColor( new Vector3(f32x1I, f32y1I, f32z1I), sCol),
        };

         // No matrix is set here, so the line is transformed by whatever world, view and
         // projection the effect last received.
         resetTexture();
         // LineList takes two vertices per line, so the two vertices give a count of 2/2 = 1.
         data(PrimitiveType.LineList, asVertexData, (2 / 2));
      }

      /// <summary>
      /// Each end can have its own color, and the effect's vertex coloring blends between them
      /// along the line.
      /// </summary>
      public void dataAll_line(ref Vector3 rsStart, ref Vector3 rsEnd, Color sStartCol, Color sEndCol)
      {

         VertexPositionColor[] asVertexData =
         {
         new VertexPositionColor( rsStart, sStartCol),
         new VertexPositionColor( rsEnd,   sEndCol),
        };

         resetTexture();
         data(PrimitiveType.LineList, asVertexData, (2 / 2));
      }

   }
}
