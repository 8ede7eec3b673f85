/*
 * Help screen that shows a slowly rotating voxel player standing over a reflective floor, and
 * returns to the easy menu on A or B. The constructor registers the singleton, loads two player
 * block models, starts a fade and creates the help overlay. Each Draw first renders the player
 * from a below-floor camera into an offscreen 1280x720 target. It then draws the main scene into
 * the post-effect target: the floor quad textured with that reflection, the player and the
 * particles, followed by the glare pass. Between the two passes it animates the first model's
 * blocks, alternately jittering them and pulling them toward the matching blocks of the second
 * model.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


using cyviLix;


namespace aVoxelAct {
    public class clsHelp : cyviLix.clskLikeTask_DrawableGameComponent {
        static clsHelp tSingletonInstance;

        clsCamera m_rcCamera;
        Effect m_rcEffect;
        clskRender3d m_rcRender3d;
        /// <summary>
        /// Index 0 is the displayed model whose block positions are changed each frame; index 1 is
        /// only read as the target shape for the pull-back phase.
        /// </summary>
        clsBlocks[] m_acBlock_player = new clsBlocks[2];
        clsHelpRender m_cHelpRender = null;
        /// <summary>
        /// Rotation angle around Y shared by both passes; the reflection pass uses the value from
        /// before this frame's decrement.
        /// </summary>
        float m_f32RotSec;
        /// <summary>
        /// Offscreen target for the reflection pass, later sampled as the floor texture.
        /// </summary>
        clskRenderTarget m_cSceneTexture = new clskRenderTarget(
          1280, 720, SurfaceFormat.Color, DepthFormat.Depth24
        );
        
        public clsHelp() : base(0, 0) {
            tSingletonInstance = this;
            m_rcSys.sBackGroundColor = Color.Black;
            m_rcCamera = clsCamera.RS();
            m_rcEffect = m_rcSys.cEffect;
            m_rcRender3d = clskRender3d.RS();
            m_acBlock_player[0] = clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cBlockFolder + "a_player_walk0");
            m_acBlock_player[1] = clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cBlockFolder + "a_player_walk0_");
            m_rcCamera.eMode = clsCamera.enmMode.CM___EASY_MENU;
            clskFade.t_add(clskFade.enmMode.MD___OUT, 1.0f, Color.Black, true);
            // The overlay is removed and set to null in Update before the sequence changes.
            m_cHelpRender = new clsHelpRender(8, 8);
            m_cSceneTexture.sBgColor = m_rcSys.sBackGroundColor;
        }

        public static clsHelp RS() {
            clskMisc.SUPER_ASSERT(tSingletonInstance != null, 1212501072u, "... not exsit Singleton");
            return tSingletonInstance;
        }

        public sealed override void Update(GameTime cGameTimeI) {
            // A press of A or B on the pad leaves the help screen; base.Update still runs in that
            // frame.
            if (clskPeripheral.RS().cPadM.trig(clskPad.P_A | clskPad.P_B)) {
                m_cHelpRender.remove();
                m_cHelpRender = null;
                clsSeqMgr.RS().changeSeq(clsSeqMgr.enmSeq.EQ___EASY_MENU);
                clsSoundMgr.RS().play("se_adv_no_0");
            }
            base.Update(cGameTimeI);
        }

        /// <summary>
        /// Renders the player seen from (0,-38,38), below the floor plane, into m_cSceneTexture. It
        /// then puts the camera back to (0,30,50) so the main pass in Draw uses the normal view.
        /// </summary>
        void renderReflect() {
            m_cSceneTexture.setRenderTarget(true);
            //--------------------------------------------
            // rendering.
            //--------------------------------------------
            m_rcRender3d.setMatrix();
            m_rcEffect.CurrentTechnique = m_rcEffect.Techniques["technique_PNC"];
            Matrix sMatrix = Matrix.Identity;
            m_rcRender3d.setWorldMatrix(ref sMatrix);
            m_rcRender3d.resetTexture();

            // 3d.
            m_rcCamera.sPositionVec_dest = m_rcCamera.sPositionVec = new Vector3(0, -38,  38);
            // The camera position and its destination are set together so the camera jumps at once
            // instead of easing toward the new point.
            m_rcCamera.update();
            sMatrix = Matrix.CreateRotationY(m_f32RotSec) * Matrix.CreateTranslation(new Vector3(0, 0, 0));
            m_acBlock_player[0].render(ref sMatrix);

            m_rcCamera.sPositionVec_dest = m_rcCamera.sPositionVec = new Vector3(0,  30,  50);
            m_rcCamera.update();

            //--------------------------------------------
            //---- done.
            m_cSceneTexture.resetRenderTarget();
        }

        public sealed override void Draw(GameTime cGameTimeI) {
            // vs_setting.
            m_rcEffect.Parameters["gMaterialAmbientColor4"].SetValue(new Vector4(0.3f, 0.3f, 0.3f, 0.3f));
            // (1,0,1) normalized is about (0.707,0,0.707), a light coming in horizontally at 45
            // degrees.
            Vector3 sLightDir = new Vector3(1, 0, 1);
            sLightDir.Normalize();
            m_rcEffect.Parameters["gLightDir3"].SetValue(sLightDir);
            m_rcEffect.Parameters["gLightDiffuseColor4"].SetValue(new Vector4(1, 1, 1, 1));
            //
            renderReflect();
            clsPostEffect rcPostEffect = clsPostEffect.RS();
            rcPostEffect.setGlareDef(clsPostEffect.EGLARELIBTYPE.GLT_CHEAPLENS);
            rcPostEffect.cSceneTexture.setRenderTarget(true);

            //--------------------------------------------
            // rendering.
            //--------------------------------------------
            m_rcRender3d.setMatrix();
            m_rcEffect.CurrentTechnique = m_rcEffect.Techniques["technique_PNC"];
            Matrix sMatrix = Matrix.Identity;
            m_rcRender3d.setWorldMatrix(ref sMatrix);
            m_rcRender3d.resetTexture();

            // reflected floor.
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.None;
            if (true) {
                float f32Wid = 40;
                float f32y = 0;
                float f32z0 = -40;
                float f32z1 = +40;
                float f32Slide = 0;
                float f32Alpha = (0.35f) * 1;
                Color sColor = new Color(1, 1, 1, f32Alpha);
                // An 80 by 80 quad on y=0 spanning z from -40 to 40. V runs from 1 at the near
                // edge to 0 at the far edge, flipping the captured image. Four strip vertices give
                // the 2 triangles passed below.
                VertexPositionColorTexture[] asParVertex = {
                   //                                                 [3D]        [color]          [2D]
                   new VertexPositionColorTexture(new Vector3(-f32Wid + f32Slide, f32y - f32Slide, f32z0), sColor, new Vector2(0, 1)),
                   new VertexPositionColorTexture(new Vector3(+f32Wid + f32Slide, f32y - f32Slide, f32z0), sColor, new Vector2(1, 1)),
                   new VertexPositionColorTexture(new Vector3(-f32Wid + f32Slide, f32y + f32Slide, f32z1), sColor, new Vector2(0, 0)),
                   new VertexPositionColorTexture(new Vector3(+f32Wid + f32Slide, f32y + f32Slide, f32z1), sColor, new Vector2(1, 0)) 
                };
                m_rcRender3d.setTexture(m_cSceneTexture.getTexture);
                m_rcRender3d.data<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, asParVertex, 2);
            }
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;

            //-----------------------------------
            // update vertex actions .
            //-----------------------------------
            m_f32RotSec -= m_rcSys.f32ElapsedSec_update * 0.35f;
            // Bit 8 of the game counter splits time into phases of 256 counts. While the bit is
            // clear, every block is jittered by up to ±0.35 per axis each frame; while it is set,
            // the blocks are pulled back.
            if ((m_rcSys.s32GameCnt & 256) == 0) {
                foreach (clsSetBlock tP in m_acBlock_player[0].sSetBlockList) {
                    tP.m_sPos.X += clskMath.frandPM(0.35f);
                    tP.m_sPos.Y += clskMath.frandPM(0.35f);
                    tP.m_sPos.Z += clskMath.frandPM(0.35f);
                }
            }else {
                int s32Cnt = 0;
                foreach (clsSetBlock tP in m_acBlock_player[0].sSetBlockList) {
                    // Pairs blocks by index, so the second model needs at least as many blocks as
                    // the first. Factor 0.05 moves each block a small fraction of the way to its
                    // target per frame.
                    clskMath.LinearIpoVec(ref tP.m_sPos, ref tP.m_sPos, ref m_acBlock_player[1].sSetBlockList[s32Cnt++].m_sPos, 0.05f);
                }
            }
            // The vertex buffer is rebuilt after the position changes so this frame's render shows
            // them.
            m_acBlock_player[0].updateVb();

            // player.
            sMatrix = Matrix.CreateRotationY(m_f32RotSec) * Matrix.CreateTranslation(new Vector3(0, 14, 0));
            m_acBlock_player[0].render(ref sMatrix);

            //-----------------------------------
            // particle effects.
            //-----------------------------------
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            clsParticleMgr.RS().render();
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;
            //-----------------------------------
            // block end.

            // focus.
            rcPostEffect.renderPostEffect();
            //
            base.Draw(cGameTimeI);
        }
    }
}
