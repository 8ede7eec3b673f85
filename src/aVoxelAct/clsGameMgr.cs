/*
 * Runs one stage of play as a singleton drawable task. Each Update first settles the pause menu
 * and yes/no dialog. Only while neither is open does it advance the play clock, the map chips and
 * the entities, and it moves to the credits once bGameClear is set. Draw renders the sky,
 * entities, world and HUD into the post-effect scene texture and ends with the post-effect pass.
 * The constructor takes references to other singletons and builds the camera matrices, LoadContent
 * creates the world and entity manager, and remove tears down what this class opened.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace aVoxelAct
{
	using gs32 = System.Int32;
	using gu32 = System.UInt32;
	using gf32 = System.Single;
	using gf64 = System.Double;
	using gs8 = System.SByte;
	using gu8 = System.Byte;
	using gs16 = System.Int16;
	using gu16 = System.UInt16;
	using cyviLix;

	public class clsGameMgr : cyviLix.clskLikeTask_DrawableGameComponent
	{
		enum enmTaskMode : gu32{
			LT___NONE = 0,
			LT___NORMAL,
		};

		public static gs32 g_s32StageNo_debug = 1;

		/// <summary>
		/// Set by the constructor and returned by RS without any check, so RS gives null before the
		/// first instance is built and the newest instance after that.
		/// </summary>
		static clsGameMgr tSingletonInstance = null;
		public clsGameMgr()
			: base( 99999990 , 99999990 )
		{
		    tSingletonInstance = this;

			m_cGame = clsGame1.RS();

			m_rcSys.sBackGroundColor = new Color(127,136,233);

			m_cWorldEditorMgr = new clsWorldEditorMgr();
			m_rcCamera = clsCamera.RS();
			m_rcEffect = m_rcSys.cEffect;
			m_rcRender2d = clskRender2d.RS();
			m_rcRender3d = clskRender3d.RS();
			m_rcPlayer = clsPlayer.RS();
			m_rcPeripheral = clskPeripheral.RS();
			// Raised to 0.3 for play; remove puts it back to 0.
			m_rcPeripheral.f32AnalogPlay = 0.3f;


			//設定：カメラの情報
			m_sViewMtx_RT = Matrix.CreateLookAt(new Vector3(0, 0, 1), new Vector3(0, 0, 0), Vector3.Up);
			//設定：視界の情報
			m_sPerspectiveMtx_RT = Matrix.CreatePerspectiveFieldOfView(
				clskMath.Deg2Rad(45)
				, m_rcSys.cGraphicsDevice.Viewport.AspectRatio
				, m_rcCamera.f32ClipNear, m_rcCamera.f32ClipFar);

			clsGame1.RS().resetGraphicsDevice();
			m_rcPeripheral.setVibLR(0, 0);		// 振動OFF

			m_cWorld.setup();
			m_cHud = new clsHud();
		}
		public static clsGameMgr RS()
		{
			return tSingletonInstance;
		}
		protected sealed override void LoadContent()
		{
			// These assertions stop a second world or entity manager from being created on the
			// same instance.
			clskMisc.SUPER_ASSERT(m_cWorld == null, 16851525u, "... exsit");
			m_cWorld = new clsWorld();

			clskMisc.SUPER_ASSERT(m_cEntityMgr == null , 16855873u, "... exsit");
			m_cEntityMgr = new clsEntityMgr();
		}

		/// <summary>
		/// Removes the entity manager, an open pause menu and any fade singleton, and resets the
		/// analog setting made in the constructor before the base removal.
		/// </summary>
		public override void remove()
		{
			m_cEntityMgr.remove();
			if(m_cPause != null)
				m_cPause.remove();

			m_rcPeripheral.f32AnalogPlay = 0f;

			if(clskFade.RS() != null)
				clskFade.RS().remove();

			base.remove();
		}

		/// <summary>
		/// Keeps at most one of m_cPause and m_cOkNo open. With neither open it may open the menu
		/// and returns at once. With the menu open, a chosen item either resumes or swaps the menu
		/// for a confirmation dialog. With a dialog open, its choice is carried out.
		/// </summary>
		private void checkPause()
		{
			if(m_cPause == null && m_cOkNo == null)
			{
				// The menu opens on a start-button trigger, and also by itself while the system
				// guide is shown, while no pad is counted or while the game is not active.
				if(   m_rcPeripheral.cPadM.trig( clskPad.P_ST ) 
				  || Guide.IsVisible || m_rcPeripheral.s32PadNum == 0
				  || !Game.IsActive )
				{
					m_cPause = new clsPause();
				}
				return;
			}
			else
			if(m_cPause != null)
			{
				switch(m_cPause.eSelected)
				{
					case clsPause.enmCursor.CS___OPTIMIZE_COLOR:	break;
					// The prompt comes from a two-entry array indexed by s32Language, 0 for
					// Japanese and 1 for English, in enmLanguage order.
					case clsPause.enmCursor.CS___CHECK_POINT:		m_cOkNo = new clsPause(new string[]{ "チェックポイント？" , "check point?" }[m_rcSys.s32Language]);
																	m_cPause.remove();
																	m_cPause = null;											break;
					case clsPause.enmCursor.CS___RESUME:			m_cPause.remove();	m_cPause = null;
																	clsSoundMgr.RS().resume_bgm();								return;
					case clsPause.enmCursor.CS___EXIT:				m_cOkNo = new clsPause(new string[]{ "タイトルニモドル？" , "go to title?" }[m_rcSys.s32Language]);
																	m_cPause.remove();
																	m_cPause = null;											break;
					case clsPause.enmCursor.CS___FINISH:			m_cOkNo = new clsPause(new string[]{ "ホント？" , "really?" }[m_rcSys.s32Language]);
																	m_cPause.remove();
																	m_cPause = null;											break;
					default:																																		break;
				}
			}
			else
			if(m_cOkNo != null)
			{
				// Dialogs are told apart only by their message text, so each comparison must match
				// exactly, in both languages, the string the dialog was built with. A message that
				// matches none of them leaves the dialog open and does nothing.
				if(m_cOkNo.sMessage == "check point?" || m_cOkNo.sMessage == "チェックポイント？")
				{
					switch(m_cOkNo.eSelected)
					{
						case clsPause.enmCursor.CS___OK:		m_cEntityMgr.restart(false);
																m_cOkNo.remove();	m_cOkNo = null;
																clsSoundMgr.RS().resume_bgm();
																break;
						case clsPause.enmCursor.CS___RESUME:
						case clsPause.enmCursor.CS___NO:
														m_cOkNo.remove();	m_cOkNo = null;
														clsSoundMgr.RS().resume_bgm();
																							break;
						default:																	break;
					}
				}
				else
				if(m_cOkNo.sMessage == "gameover continue?" || m_cOkNo.sMessage == "ゲームオーバー ツヅケル？")
				{
					switch(m_cOkNo.eSelected)
					{
						// OK restarts the entities as in the check point case, while NO steps the
						// sequence back instead of resuming the music.
						case clsPause.enmCursor.CS___OK:		m_cEntityMgr.restart(false);
																m_cOkNo.remove();	m_cOkNo = null;
																clsSoundMgr.RS().resume_bgm();
																break;
						case clsPause.enmCursor.CS___NO:		m_cOkNo.remove();	m_cOkNo = null;
																clsSeqMgr.RS().backSeq();
																break;
						default:																	break;
					}
				}
				else
				if(m_cOkNo.sMessage == "go to title?" || m_cOkNo.sMessage == "タイトルニモドル？")
				{
					switch(m_cOkNo.eSelected)
					{
						case clsPause.enmCursor.CS___OK:		clsSeqMgr.RS().backSeq();
																m_cOkNo.remove();	m_cOkNo = null;
																break;
						case clsPause.enmCursor.CS___RESUME:
						case clsPause.enmCursor.CS___NO:
														m_cOkNo.remove();	m_cOkNo = null;
														clsSoundMgr.RS().resume_bgm();
																							break;
						default:																	break;
					}
				}
				else
				if(m_cOkNo.sMessage == "really?" || m_cOkNo.sMessage == "ホント？")
				{
					switch(m_cOkNo.eSelected)
					{
						// Confirming only sets the game's finish flag and returns, leaving the
						// dialog in place.
						case clsPause.enmCursor.CS___OK:		clsGame1.RS().bFinish = true;	return;
						case clsPause.enmCursor.CS___RESUME:
						case clsPause.enmCursor.CS___NO:
																m_cOkNo.remove();	m_cOkNo = null;
																clsSoundMgr.RS().resume_bgm();
																break;
					}
				}
			}
		}

		private clsGame1 m_cGame;
		private cyviLix.clskRender3d	m_rcRender3d;
		private Effect				m_rcEffect;
		private clsCamera			m_rcCamera;
		private cyviLix.clskRender2d	m_rcRender2d;
		private clsPlayer			m_rcPlayer;
		private cyviLix.clskPeripheral	m_rcPeripheral;
		private clsWorld			m_cWorld;
		private clsEntityMgr			m_cEntityMgr;
		private clsHud				m_cHud;
		private clsPause				m_cPause;
		private clsPause				m_cOkNo;
		private clsWorldEditorMgr		m_cWorldEditorMgr;
		/// <summary>
		/// Filled in a field initializer, which runs before the constructor body.
		/// </summary>
		private clsPostEffect			m_rcPostEffect = clsPostEffect.RS();

		private Matrix			m_sViewMtx_RT = new Matrix();
		private Matrix			m_sPerspectiveMtx_RT = new Matrix();

		private gf32	m_f32GameSec;
		private gs32	m_s32GameMinute;
		private gs32	m_s32GameHour;

		public clsPause cPause{ get{ return m_cPause; } set{ m_cPause = value; } }
		public clsPause cOkNo{ get{ return m_cOkNo; } set{ m_cOkNo = value; } }

		public gf32 f32GameSec { get { return m_f32GameSec; } set { m_f32GameSec = value; } }
		public gs32 s32GameMinute { get { return m_s32GameMinute; } set { m_s32GameMinute = value; } }
		public gs32 s32GameHour { get { return m_s32GameHour; } set { m_s32GameHour = value; } }

		/// <summary>
		/// Adds this update's elapsed seconds and carries at most one minute per call. For example,
		/// 59.99 + 0.0167 gives 60.0067, which becomes 0.0067 s and one more minute. Sixty minutes
		/// carry into an hour, and hours have no upper limit.
		/// </summary>
		private void calcTime()
		{
			m_f32GameSec += m_rcSys.f32ElapsedSec_update;
			
			if( 60 <= m_f32GameSec )
			{
				m_f32GameSec-=60;	// 反映されるのに時間かかる
				m_s32GameMinute++;
				if( 60 <= m_s32GameMinute )
				{
					m_s32GameMinute-=60;
					m_s32GameHour++;
				}
			}
		}
		private bool m_bGameClear;
		public bool bGameClear{ get{ return m_bGameClear; } set{ m_bGameClear = value; } }

		public sealed override void Update(Microsoft.Xna.Framework.GameTime cGameTimeI)
		{
			// checkPause runs first so that a menu opened or closed this frame already decides
			// whether the clock and entities advance.
			checkPause();
			if(m_cPause == null && m_cOkNo == null)
			{
				//--- 時間 ---
				calcTime();
				m_cWorldEditorMgr.updateMapChip();
				m_cEntityMgr.update();
			}
			// Checked even while paused, so a set flag requests the credits sequence on every
			// update until it is cleared.
			if(m_bGameClear)
			{
				clsSeqMgr.RS().changeSeq(clsSeqMgr.enmSeq.EQ___CREDIT);
			}

			base.Update(cGameTimeI);
		}

		/// <summary>
		/// Keeps the system clear colour and the scene texture's colour equal; the getter reads
		/// only the system value.
		/// </summary>
		public Color sBgColor{ 
			set{ 
				m_rcSys.sBackGroundColor = value;
				m_rcPostEffect.cSceneTexture.sBgColor = value ;
			} 
			get{ return m_rcSys.sBackGroundColor;}
		}

		public sealed override void Draw(Microsoft.Xna.Framework.GameTime cGameTimeI)
		{
			//-------------------------------------------------------
			// レンダーターゲットをテクスチャに関連付ける
			//-------------------------------------------------------
			m_rcPostEffect.cSceneTexture.setRenderTarget(true);

			m_rcRender3d.setMatrix();

			//--- 空 ---
			m_cWorld.renderSky();
	
			// Applied again after the sky so the object pass does not depend on matrix state left
			// by renderSky.
			m_rcRender3d.setMatrix();

			// Picks a technique by name from the effect that clskSys loads as Effect1; that name
			// must exist in the effect.
			m_rcEffect.CurrentTechnique = m_rcEffect.Techniques["technique_PNC"];

			//--- オブジェクト ---
				var	oWorld = Matrix.Identity;
				m_rcRender3d.setWorldMatrix( ref oWorld );
				m_rcRender3d.resetTexture();
				m_cEntityMgr.render();
				m_cWorld.render();

			//--- 2D画面 ---
			m_rcRender2d.setMatrix();

			// Drawn before renderPostEffect, so the HUD goes through the same post-effect pass as
			// the 3D scene.
			m_cHud.render();

			m_rcPostEffect.renderPostEffect();

			base.Draw(cGameTimeI); 
		}
		public bool isPause()
		{
			// The same condition that stops the clock and the entity updates in Update.
			return m_cPause != null || m_cOkNo != null;
		}
	}
}
