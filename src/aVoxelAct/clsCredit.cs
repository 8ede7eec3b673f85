/*
 * Shows the scrolling credit roll. The constructor loads voxel block models for the title, the
 * maker logos and two player poses, sets the camera mode, resets storage, starts a fade and plays
 * a fanfare. Update moves one scroll offset, either from the pad or with elapsed time, and returns
 * to the easy menu when confirm is pressed once the fade has finished. Draw renders the 3D models
 * and the 2D text into the post-effect scene target, placing each of them from that same scroll
 * offset so they move together.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using cyviLix;

namespace aVoxelAct
{
	public class clsCredit:clskLikeTask_DrawableGameComponent
	{
		static clsCredit tSingletonInstance;

		clsBlocks[] m_acBlock = new clsBlocks[2];
		clsBlocks m_cBlock_title;
		clsBlocks m_cBlock_name;
		clsBlocks m_cBlock_maker;
		/// <summary>
		/// Index 0 is the walking pose and index 1 the get pose; Draw chooses between them with
		/// s32Cnt.
		/// </summary>
		clsBlocks[] m_acBlock_player = new clsBlocks[2];

		float m_f32RotSec;
		/// <summary>
		/// The scroll offset shared by Update and Draw, clamped to the range 0 to 2770.
		/// </summary>
		float m_f32Scroll;
		const float m_of32MaxScroll = 2770f;

		public clsCredit():
			base(0, 0)
		{
			tSingletonInstance = this;

			m_rcSys.sBackGroundColor = new Color(0.35f, 0, 0);

			m_acBlock[0] = clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cOpt + "logo_title_j");
			m_acBlock[1] = clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cOpt + "logo_title_e");
			m_cBlock_title = m_acBlock[m_rcSys.s32Language];
			m_cBlock_maker = clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cOpt + "logo_maker1");
			m_cBlock_name = clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cOpt + "logo_maker2");
			m_acBlock_player[0] = clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cOpt + "a_player_walk0");
			m_acBlock_player[1] = clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cOpt + "a_player_get0");

			clsCamera.RS().eMode = clsCamera.enmMode.CM___EASY_MENU;

			clsStorage.RS().reinit();
			clsStorage.RS().reqExist();

			clskFade.t_add(clskFade.enmMode.MD___OUT, 1.0f, Color.Black, true);

			clsSoundMgr.RS().play("se_fanfare_2");
		}
		public static new clsCredit RS()
		{
			clskMisc.SUPER_ASSERT(null != tSingletonInstance, 0x11012545u, "... not exsit Singleton");
			return tSingletonInstance;
		}
		public override sealed void Update(GameTime cGameTimeI)
		{
			// Holding up subtracts 10 per update and holding down adds 10; up wins when both are
			// held, and with neither held the roll advances by f32Elapsed1_update.
			if(clskPeripheral.RS().cPadM.beta(clskPad.P_UP | clskPad.P_A1_UP))
			{	m_f32Scroll-= 10;
			}
			else if(clskPeripheral.RS().cPadM.beta(clskPad.P_DOWN | clskPad.P_A1_DOWN))
			{	m_f32Scroll+= 10;
			}
			else
			{	m_f32Scroll+= m_rcSys.f32Elapsed1_update;
			}
			// Clamping keeps the roll from running past its end or back before its start.
			clskMisc.limit(ref m_f32Scroll, 0, m_of32MaxScroll);

			// 決定で終了
			if(null == clskFade.RS() || clskFade.RS().isMaxAndDead())
			{	if(clskPeripheral.RS().cPadM.beta(clskPad.P_A | clskPad.P_ST))
				{	clsSeqMgr.RS().changeSeq(clsSeqMgr.enmSeq.EQ___EASY_MENU);
					clsSoundMgr.RS().play("se_adv_ok_0");
				}
			}

			base.Update(cGameTimeI);
		}
		public override sealed void Draw(GameTime cGameTimeI)
		{
			clsPostEffect cPostEffect = clsPostEffect.RS();
			Effect effect = m_rcSys.cEffect;
			clskRender3d render = clskRender3d.RS();

			cPostEffect.setGlareDef(clsPostEffect.EGLARELIBTYPE.GLT_CHEAPLENS);
			cPostEffect.cSceneTexture.sBgColor = m_rcSys.sBackGroundColor;
			cPostEffect.cSceneTexture.setRenderTarget(true);
			render.setMatrix();
			effect.CurrentTechnique = effect.Techniques["technique_PNC"];
			Matrix m=Matrix.Identity;
			render.setWorldMatrix(ref m);
			render.resetTexture();
			effect.Parameters["gMaterialAmbientColor4"].SetValue(new Vector4(0.3f, 0.3f, 0.3f, 0.3f));
			Vector3 sLightDir = new Vector3(1.0f, 0, 1);
			sLightDir.Normalize();
			effect.Parameters["gLightDir3"].SetValue(sLightDir);
			effect.Parameters["gLightDiffuseColor4"].SetValue(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));

			m_f32RotSec+= m_rcSys.f32ElapsedSec_update;

			int s32X = 230;
			// The text starts at y 1100 and rises 0.75 pixels per scroll unit; at the maximum of
			// 2770 it starts at 1100 - 2077 = -977.
			int s32Y = 1100 - (int)(m_f32Scroll*0.75f);

			// The models rise 0.069 units per scroll unit, so the title moves from y -45 at scroll
			// 0 to about 146 at 2770.
			m = Matrix.CreateTranslation(new Vector3(0, -45 + m_f32Scroll * 0.069f, -30));
			m_cBlock_title.render(ref m);

			// Particles read depth but do not write it, so the blocks can hide them without the
			// particles hiding one another; the default state is restored afterwards.
			m_rcGraphicsDevice.DepthStencilState=DepthStencilState.DepthRead;
			clsParticleMgr.RS().render();
			m_rcGraphicsDevice.DepthStencilState=DepthStencilState.Default;

			clskMisc.GPC(Color.White);
			clskMisc.GPS(1.0f);
			// The version text is drawn before s32Y advances, so it sits 205 pixels above the
			// first heading.
			clskMisc.GP2(s32X + 710, s32Y - 205 , clsGame1.g_sVersion);

			clskMisc.GP2(s32X, s32Y, "- all program -");
			s32Y+= 30;
			clskMisc.GP2(s32X, s32Y, "- all game design -");
			s32Y+= 30;
			clskMisc.GP2(s32X, s32Y, "- all graphics -");
			s32Y+= 40;

			m = Matrix.CreateScale(0.6f) * Matrix.CreateTranslation(new Vector3(-25, -77.3f + m_f32Scroll*0.069f, -30));
			m_cBlock_name.render(ref m);
			clskMisc.GPC(Color.Black);
			s32Y+= 40;
			clskMisc.GP2(s32X+160, s32Y, "(blog      : SampleDevBlog)");
			s32Y+= 24;
			clskMisc.GP2(s32X+160, s32Y, "(twitter   : sample_dev)");
			s32Y+= 24;
			clskMisc.GP2(s32X+160, s32Y, "(gamer tag : SampleDev)");
			clskMisc.GPC(Color.White);
			s32Y+= 150;

			clskMisc.GP2(s32X, s32Y, "- super adviser -");
			s32Y+= 40;
			clskMisc.GP2(s32X+100, s32Y, "alder");
			s32Y+= 30;
			clskMisc.GP2(s32X+100, s32Y, "birch");
			s32Y+= 30;
			clskMisc.GP2(s32X+100, s32Y, "cedar");
			s32Y+= 30;
			clskMisc.GP2(s32X+100, s32Y, "dune");
			s32Y+= 150;

			clskMisc.GP2(s32X, s32Y, "- provide sound -");
			s32Y+= 40;
			string[] acStr;
			acStr = new string[]
			{	"ユウラボ8ビットサウンドコウボウ"
			,	"Skipmore"
			};
			clskMisc.GP2(s32X+100, s32Y, acStr[m_rcSys.s32Language]);
			s32Y+= 150;


			clskMisc.GP2(s32X, s32Y, "- provide font -");
			s32Y+= 40;
			clskMisc.GP2(s32X+100, s32Y, "Font Author : Misaki Font");
			s32Y+= 400;

			clskMisc.GP2(s32X, s32Y, "- presented by -");
			s32Y+= 40;
			clskMisc.GP2(s32X+118, s32Y, "(c)2012           all rights reserved.");

			m = Matrix.CreateScale(0.35f) * Matrix.CreateTranslation(new Vector3(-5.1f, -187f + m_f32Scroll*0.069f, -30));
			m_cBlock_maker.render(ref m);

			int s32Cnt = 0;
			// The unlock notices appear only after at least one clear, in a new random colour each
			// frame. Both branches advance s32Y by 300 in total (200 + 40 + 60 here), so the
			// closing line lands at the same place either way.
			if(0 < clsSeqMgr.RS().s32ClearCnt)
			{	clskMisc.GPC((byte)clskMath.rand(256), (byte)clskMath.rand(256), (byte)clskMath.rand(256));
				s32Y+= 200;
				string[] acStrMirror = new string[]{
					"*ミラーモードをアンロックしました！"
				,	"*unlocked : mirror mode"
				};
				clskMisc.GP2(s32X+100, s32Y, acStrMirror[m_rcSys.s32Language]);
				s32Y+= 40;
				string[] acStrTps = new string[]{
					"*TPSカメラモードをアンロックしました！"
				,	"*unlocked : TPS camera mode"
				};
				clskMisc.GP2(s32X + 100, s32Y, acStrTps[m_rcSys.s32Language]);
				s32Y+= 60;
				// Toggles between 0 and 1 every 32 game counts, which swaps the player pose and
				// adds a quarter turn.
				s32Cnt = ((m_rcSys.s32GameCnt>>5) & 1);
				clskMisc.GPC(Color.White);
			}
			else
			{	s32Y+= 300;
			}

			string[] acStrNext = new string[]
			{	"ツギノ [ア ボクセル] シリーズモ コウゴキタイ！"
			,	"also next [a Voxel] series coming soon!"
			};
			// Sets the horizontal shift of the closing line for each language.
			int[] as32DX = new int[]
			{	90
			,	-90
			};
			clskMisc.GP2(s32X + as32DX[m_rcSys.s32Language], s32Y, acStrNext[m_rcSys.s32Language]);

			// The player spins at 0.05 radians per game count and the whole model scrolls with the
			// credits.
			m = Matrix.CreateRotationY(m_rcSys.f32GameCnt * 0.05f + (clskMath.rad_90 * s32Cnt))
					* Matrix.CreateTranslation(new Vector3(28, -207 + m_f32Scroll * 0.069f, -30));
			m_acBlock_player[s32Cnt].render(ref m);

			// The post effect runs only after the whole scene has been drawn into the scene
			// target.
			cPostEffect.renderPostEffect();

			base.Draw(cGameTimeI);
		}
	}
}
