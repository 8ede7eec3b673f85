/*
 * Runs the player character of a voxel action game: it loads one block model per motion, turns pad
 * input into velocity, resolves that velocity against map chips, picks the animation frame and
 * draws it. update is a per-frame state machine on eTaskMode; while playing or clearing it calls
 * operate, hold, melee, rainbow, jetpack, jump, grav, colli, calcHp, motion and base.update in
 * that order. The steps share bit-flag state through setState, resetState and checkState, and
 * checkState_old is used to catch a flag being newly set. restart must run before play; update
 * calls it on its own from LT___NONE. Item pickups, game clear and the score, coin and life
 * properties are reached from outside through the RS singleton.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using cyviLix;

#pragma warning disable 162

namespace aVoxelAct
{
	/// <summary>
	///  プレイヤー
	/// </summary>
	public class clsPlayer : clsEntity
	{
		/// <summary>
		/// Indexes m_cBlocks, so every value picks one block model and MN___MAX sizes the array.
		/// WALK0 is 0 and WALK1 is 1, which lets motion toggle the walk frame with XOR.
		/// </summary>
		public enum enmMotionNo : int
		{
			MN___WALK0             ,
			MN___WALK1             ,

			MN___JITANDA0          ,
			MN___JITANDA1          ,
			MN___GRIP0             ,
			MN___GRIP1             ,
			MN___MELEE0            ,
			MN___KICK0             ,

			MN___KABE0             ,
			MN___HOLD0             ,
			MN___GET0              ,
			MN___DAMAGE0           ,
			MN___JET_PACK0         ,

			//ノンオプション用
			MN___NON_OPT_START0    ,
			MN___NON_OPT_START1    ,

			/// <summary>
			/// Count of motions; used only as the array length.
			/// </summary>
			MN___MAX               ,
		}

		/// <summary>
		/// Start positions picked by clsGameMgr.g_s32StageNo_debug in a full restart with no save
		/// loaded; that index must stay within 0 to 2.
		/// </summary>
		static private Vector3 [] t_sStartPoss = new Vector3 [3] {
			new Vector3(     -54,  300,       0 ), // タイトルからスタート
			new Vector3(       0, 2000,       0 ),       // 上へ登る系
			new Vector3(       0, 2000,       0 ),       // 上へ登る系
		};





		/// <summary>
		/// Motion durations in seconds, compared against m_f32MotionSec in motion. MeleeSec is also
		/// the turn rate in operate and the base of the walk frame time.
		/// </summary>
		private const  float  m_of32Param_MeleeSec  =     0.15f;
		private const  float  m_of32Param_JitandaSec=     0.1f;
		private const  float  m_of32Param_HoldSec   =     0.2f;
		/// <summary>
		/// GetSec applies when the held item's block type is at or above BT___MANUAL_START, GetSecL
		/// below it; GetSecL is also the fade length used by restart.
		/// </summary>
		private const  float  m_of32Param_GetSec    =     2f;
		private const  float  m_of32Param_GetSecL   =     0.75f;

		/// <summary>
		/// 重力
		/// </summary>
		public  const  float  m_of32Param_gravity   =         0.25f;
		/// <summary>
		/// Horizontal acceleration per frame before braking; with the halving brake in operate,
		/// full stick settles at a speed of 2, or 4 with B dash.
		/// </summary>
		private const  float  m_of32XY_VELOCITY_K   =         2;
		private const  float  m_of32Gravity_K       =         0.25f;
		/// <summary>
		/// Spin factor for the airborne Z rotation built in update from the game counter.
		/// </summary>
		private const  float  m_of32Param_AirRotZ  =      -0.4f;



		/// <summary>
		/// ダメージ食らった時間
		/// </summary>
		private const  float  m_of32Param_damageSec =     1.5f;
		/// <summary>
		/// The damage motion shows only while more than this much of the 1.5 s damage time is left,
		/// so for roughly the first second.
		/// </summary>
		private const  float  m_of32Param_damageAnimSec=  0.5f;
		private const  float  m_of32Param_damageVelX=     10;
		private const  float  m_of32Param_damageVelY=     1.5f;



		/// <summary>
		/// The order of these values matters: isDead treats everything up to LT___DEAD_WAIT as
		/// dead, and render draws nothing below LT___PLAY.
		/// </summary>
		protected enum enmTaskMode : uint
		{
			LT___NONE       = 0,
			LT___DEAD,
			LT___DEAD_WAIT,
			LT___PLAY,
			LT___GAME_CLEAR,
		}




		/// <summary>
		/// 体力最大
		/// </summary>
		public  const  float  m_of32Param_MaxHp    =         100;
		/// <summary>
		/// Equals 1 divided by m_of32Param_MaxHp, so multiplying HP by it gives a 0 to 1 fraction.
		/// </summary>
		public  const  float  m_of32Param_MaxHp_per=         0.01f;
		/// <summary>
		/// A normal hit takes 100, the whole HP, so it kills at once; with the HEART skill a hit
		/// takes 60, leaving 40 from full.
		/// </summary>
		private const  float  m_of32Param_damage_one=         100;
		private const  float  m_of32Param_damage_half=        60;
		/// <summary>
		/// Halves m_f32Elapsed1_update for the whole frame while in water, which slows input, jump
		/// and gravity but not the second-based timers.
		/// </summary>
		private const  float  m_of32Param_waterSlowly=        0.5f; //水中プレイヤー減速パラメータ

		/// <summary>
		/// ジャンプ初速
		/// </summary>
		private const  float  m_of32Param_JumpVelY = 5.0f;
		/// <summary>
		/// Jump pad bounce speeds; the _big value applies while A is held at contact.
		/// </summary>
		private const  float  m_of32Param_ObjJumpVelY_big = 9.0f;  //長押し+オブジェクトジャンプ力
		private const  float  m_of32Param_ObjJumpVelY      = 5.5f;//オブジェクトジャンプ力
		/// <summary>
		/// Bounce speeds after landing on a stompable chip, again larger while A is held.
		/// </summary>
		private const  float  m_of32Param_ObjHeadDeadVelY_big   = 6.0f;//長押し+オブジェクト上から乗った時ジャンプ力
		private const  float  m_of32Param_ObjHeadDeadVelY   = 4.0f;//オブジェクト上から乗った時ジャンプ力
		/// <summary>
		/// Applied on every restart, so the player always starts with an upward hop.
		/// </summary>
		private const  float  m_of32Param_StartVelY  = 8.0f;//上に登るステージなど開始時のY初速

		//ジェットパック
		private const  float  m_of32Param_JetPackVelY  = 0.5f;
		/// <summary>
		/// Thrust is added only while vertical speed is below this limit, so one frame can push it
		/// up to just under 4.0 before gravity.
		/// </summary>
		private const  float  m_of32Param_JetPackVelY_limit  = 3.5f;

		//レインボー
		private const  float  m_of32Param_rainbow_sec    = 5;             //効果時間sec

		/// <summary>
		/// 残機
		/// </summary>
		public    const  int  m_os32Param_1upCoins = 1000;
		/// <summary>
		/// Lives given on a fresh start and refilled when a restart finds lives below zero.
		/// </summary>
		private   const  int  m_os32Param_Men      = 4;                   //MAX残機

		/// <summary>
		/// 死亡時間
		/// </summary>
		private const  float  m_of32DeadWaitSec    = 1;
		private const  float  m_of32DeadFadeSec    = 2;



        /// <summary>
        /// パーティクル汎用オフセット Y
        /// </summary>
        public const float POMP_OFFSET_Y = 20;



        /// <summary>
        /// 描画サイズ
        /// </summary>
        private const  float  DRAW_W  =  32;
        private const  float  DRAW_H  =  32;
        private const  float  DRAW_W_h = 16;
        private const  float  DRAW_H_h = 16;
        /// <summary>
        /// The fixed draw size is reported to the base class as the entity's extents.
        /// </summary>
        override public float fRadius_W       { get { return DRAW_W;   } }
        override public float fRadius_H       { get { return DRAW_H;   } }
        override public float fRadius_W_h     { get { return DRAW_W_h;   } }
        override public float fRadius_H_h     { get { return DRAW_H_h;   } }



        /// <summary>
        /// タイプ
        /// </summary>
        /// <returns>タイプ</returns>
        override public  enmType  eType { get { return enmType.TP___PLAYER; } }




        /// <summary>
        /// ローカルメンバ
        /// </summary>
        private  enmMotionNo  m_eMotionNo;
        /// <summary>
        /// Seconds spent in the current motion or motion step; motion resets it whenever a step
        /// ends, and hold, melee and item pickup zero it to start a new action.
        /// </summary>
        private  float        m_f32MotionSec;

        private  Vector4    m_sColliVec3_W         = new Vector4( 0, 0, 0, 0 ); // 右からの当たり判定範囲
        private  Vector4    m_sColliVec3_H         = new Vector4( 0, 0, 0, 0 ); // 高い時、上からの当たり判定範囲
        /// <summary>
        /// One block model per enmMotionNo value, filled in the constructor.
        /// </summary>
        private clsBlocks[] m_cBlocks              = new clsBlocks [ (int)enmMotionNo.MN___MAX ];

        private cyviLix.clskPeripheral     m_rcPeripheral;
        private cyviLix.clskRender3d       m_rcRender3d;
        private Microsoft.Xna.Framework.Graphics.Effect  m_rcEffect;
        private clsCamera               m_rcCamera;
        private clsWorldEditorMgr       m_rcWorldEditorMgr;
        private clsParticleMgr          m_rcParticleMgr;
        private clsSoundMgr             m_rcSoundMgr;
        private clsStorage              m_rcStorage;

        /// <summary>
        /// ゲーム既定のストラクト型は使わず、ここ独自に持った方がトリッキーなパラメータを設定できそう
        /// </summary>
        private  Vector3    m_sPos_checkPoint_0;

        /// <summary>
        /// m_eDir is the facing direction and m_eDir_r its opposite; both are only passed to
        /// particles and map chip changes.
        /// </summary>
        private  cyviLix.clskMisc.enmDir        m_eDir;
        private  cyviLix.clskMisc.enmDir        m_eDir_r;



        /// <summary>
        /// 回転行列
        /// </summary>
        private Matrix m_sMatrix_rot = Matrix.Identity;



        /// <summary>
        /// 体力
        /// </summary>
        private  float      m_f32Hp = m_of32Param_MaxHp;



        /// <summary>
        /// ジェットパック
        /// </summary>
        private float       m_f32JetPackSec;
        private float       m_f32JetPackRespawnSec;
        /// <summary>
        /// Copy of the picked-up jetpack chip; it is added back to the world when the respawn timer
        /// runs out or on restart.
        /// </summary>
        private clsMapChip  m_cMapChip_jetpack;



        /// <summary>
        /// レインボー
        /// </summary>
        private float       m_f32RainbowSec;
        private float       m_f32RainbowRespawnSec;
        /// <summary>
        /// Copy of the picked-up rainbow chip, added back to the world one second after pickup by
        /// rainbow.
        /// </summary>
        private clsMapChip  m_cMapChip_rainbow;



        /// <summary>
        /// 得点
        /// </summary>
        private int m_s32Score;
        private int m_s32Coins;
        private int m_s32Keys;
        private int m_s32Tags;
        private int m_s32Men;



        /// <summary>
        /// Invulnerability timer; set by setDamage but counted down in render.
        /// </summary>
        private float m_f32DamageSec;
        private float m_f32DeadSec;
        /// <summary>
        /// Item chip floated over the player's head while ST___GET is set; cleared when the pickup
        /// ends.
        /// </summary>
        private clsMapChip m_rcMapChip_gotItem;



        /// <summary>
        /// 1 normally and -1 in mirror mode; multiplies horizontal stick input so left and right
        /// swap.
        /// </summary>
        private float m_f32Mirror;



        /// <summary>
        /// Counts drawn intro frames; the intro effect runs while it is below 120.
        /// </summary>
        private int m_s32StartNonOptFrame;



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public clsPlayer()
	    {
			// Registers this instance for RS; a later construction replaces it.
			tSingletonInstance = this;

			m_rcRender3d   = cyviLix.clskRender3d.RS();
			m_rcEffect     = m_rcSys.cEffect;
			m_rcCamera     = clsCamera.RS();
			m_rcPeripheral = cyviLix.clskPeripheral.RS();
			m_rcParticleMgr= clsParticleMgr.RS();
			m_rcSoundMgr   = clsSoundMgr.RS();
			m_rcStorage    = clsStorage.RS();

			clsGame1 rcGame = clsGame1.RS();

			// Every enmMotionNo slot below MN___MAX is loaded here, so render and motion can index
			// m_cBlocks for any motion.
			m_cBlocks[ (int)enmMotionNo.MN___WALK0   ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_walk0" );
			m_cBlocks[ (int)enmMotionNo.MN___WALK1   ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_walk1" );
			m_cBlocks[ (int)enmMotionNo.MN___JITANDA0] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_jitanda0" );
			m_cBlocks[ (int)enmMotionNo.MN___JITANDA1] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_jitanda1" );
			m_cBlocks[ (int)enmMotionNo.MN___GRIP0   ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_grip0" );
			m_cBlocks[ (int)enmMotionNo.MN___GRIP1   ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_grip1" );
			m_cBlocks[ (int)enmMotionNo.MN___MELEE0  ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_melee0" );
			m_cBlocks[ (int)enmMotionNo.MN___KICK0   ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_kick0" );
			m_cBlocks[ (int)enmMotionNo.MN___KABE0   ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_kabe0" );
			m_cBlocks[ (int)enmMotionNo.MN___HOLD0   ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_hold0" );
			m_cBlocks[ (int)enmMotionNo.MN___GET0    ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_get0" );
			m_cBlocks[ (int)enmMotionNo.MN___DAMAGE0 ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_damage0" );
			m_cBlocks[ (int)enmMotionNo.MN___JET_PACK0]= rcGame.Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_jet_pack0" );
			// The intro pair is loaded from the block folder; render moves START0's block
			// positions in place.
			m_cBlocks[ (int)enmMotionNo.MN___NON_OPT_START0     ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cBlockFolder + "a_player_walk0" );
			m_cBlocks[ (int)enmMotionNo.MN___NON_OPT_START1     ] = rcGame.Content.Load<clsBlocks>( clsGame1.g_cBlockFolder + "a_player_walk0_" );
		}



		/// <summary>
		/// リスタート
		/// </summary>
		override public void restart( bool bAllClear )
		{
			// The world editor manager is fetched on every restart, because update can reach
			// restart from LT___NONE.
			m_rcWorldEditorMgr = clsWorldEditorMgr.RS();
			// The first restart from LT___NONE is always a full reset, whatever the caller passed.
			if( eTaskMode == (uint)enmTaskMode.LT___NONE ) bAllClear = true;
			base.restart( bAllClear );



			// A full reset either starts fresh from the start table or takes player data from
			// storage; either way the checkpoint becomes the resulting position.
			if( bAllClear == true )
			{
				if( m_rcStorage.bLoaded == false )
				{
					m_sPos = t_sStartPoss[ clsGameMgr.g_s32StageNo_debug ];

					m_s32Score = m_s32Coins = m_s32Keys = m_s32Tags = 0;
					m_s32Men = m_os32Param_Men;
				}
                //セーブデータの読み込みデータ反映フラグが立っていればセーブデータを読み込み
				else
				{
					//player情報を設定
					m_rcStorage.setPlayerSaveData();
				}

                m_sPos_checkPoint_0 = m_sPos;
			}
			else
			{
				// Lives below zero mean a game over came before this restart: lives refill and
				// score, coins and tags clear, while keys are kept.
				if( m_s32Men < 0 )
				{
					m_s32Men = m_os32Param_Men;
					m_s32Score = m_s32Coins = m_s32Tags = 0;
				}

				// A partial restart respawns at the checkpoint.
				m_sPos = m_sPos_checkPoint_0;
			}



			// A small nonzero X speed makes the first operate set a facing direction, since a zero
			// speed leaves the facing unchanged.
			m_sVel.X = 0.1f;
			m_sVel.Y = m_of32Param_StartVelY;



			m_f32Hp = m_of32Param_MaxHp;

			m_f32OrientationRad = cyviLix.clskMath.rad_270;



			// A jetpack still held is put back into the world so it can be collected again.
			if( m_cMapChip_jetpack != null )
			{
				m_rcWorldEditorMgr.cMapChip_list_add.Add( m_cMapChip_jetpack ); // ジェットパック戻す
				m_cMapChip_jetpack = null;
			}



			// Clearing these timers ends damage blinking, jetpack time and rainbow time left from
			// before.
			m_f32DeadSec = m_f32MotionSec = m_f32DamageSec = 
			m_f32JetPackSec = m_f32RainbowSec = 0;
			m_rcMapChip_gotItem = null;

			m_eDir   = cyviLix.clskMisc.enmDir.DIR___LEFT;
			m_eDir_r = cyviLix.clskMisc.enmDir.DIR___RIGHT;

			// Mirror mode flips horizontal input for the whole life.
			m_f32Mirror = clsSeqMgr.RS().bMirrorMode == false ? 1.0f : -1.0f;

			clsHud.RS().bRenderButton = false;

			// A 0.75 s white fade-out opens each restart.
			cyviLix.clskFade.t_add( cyviLix.clskFade.enmMode.MD___OUT, m_of32Param_GetSecL, Color.White, false );

			m_rcCamera.setGameMode();

			m_rcParticleMgr.restart();
			
			// Entering LT___PLAY lets the next update run the play steps.
			eTaskMode = (uint)enmTaskMode.LT___PLAY;

			m_rcSoundMgr.stop_bgm();
			// Mirror and TPS modes share the second stage track; normal mode uses the first.
			if( clsSeqMgr.RS().bMirrorMode == true || clsSeqMgr.RS().bTpsMode == true )
				m_rcSoundMgr.setAndPlay_bgm( "bgm_stage_1" );
			else
				m_rcSoundMgr.setAndPlay_bgm( "bgm_stage_0" );



			clsPostEffect.RS().reinit();

			// Zeroing this replays the scatter-in intro in render after every restart.
			m_s32StartNonOptFrame = 0;
		}



		/// <summary>
		/// 操作
		/// </summary>
		private void operate()
		{
			// B dash is cleared each frame and set again only while X is held with the skill, and
			// jump reads it later in the same frame.
			resetState( ST___B_DASH );
			float  f32Vel = m_of32XY_VELOCITY_K;

			m_sPos.Z = 0;
			// Example: with an elapsed factor of 1 the push is 2; holding dash outside water adds
			// another 2 unscaled, for 4.
			float f32Vel2 = m_f32Elapsed1_update * f32Vel;
			if( m_rcPeripheral.cPadM.beta( clskPad.P_X ) == true && checkSkill( KL___B_DASH ) )
			{
				setState( ST___B_DASH );

				cyviLix.clskMisc.enmDir eDir = m_eDir;
				// While gripping or holding up an item the dash particle gets no direction.
				if( checkState( ST___GRIP | ST___GET ) == true )
					eDir = cyviLix.clskMisc.enmDir.DIR___NONE;

				m_rcParticleMgr.add(
					    clsParticleMgr.enmType.TP___B_DASH
					, ref m_sPos
					, null
					, eDir
				);

				if( checkState( ST___WATER ) == false )
					f32Vel2 += f32Vel;
			}

			Vector2 sSt = m_rcPeripheral.cPadM.sL1;

			// Stick input is ignored during melee, stomp, hold, put and item pickup, so those
			// actions stop horizontal steering.
			if( checkState( ST___MELEE | ST___JITANDA | ST___HOLD | ST___PUT | ST___GET ) == false )
				m_sVel.X  +=  ( sSt.X * f32Vel2 ) * m_f32Mirror;

			// ST___FREEZE comes from the previous frame's colli, which sets it on a freezer block.
			// The normal brake halves speed each frame, giving a steady speed of 2 at full stick.
			// On a freezer the brake is 0.735 above speed 2 and 0.99 below, so speed settles near
			// 5.5 at full stick and coasts long after release.
			if( checkState( ST___FREEZE ) == false )
				m_sVel.X *= .5f; // ブレーキ
			else
			{
				if( 2.0f < Math.Abs( m_sVel.X ) )
					m_sVel.X *= .735f; // ブレーキ
				else
					m_sVel.X *= .99f; // ブレーキ
			}

			// Facing follows the sign of the speed after braking; exact zero keeps the last
			// facing.
			if(       0 < (m_sVel.X) )
			{
				setState( ST___RIGHT_DIR ); // 左右入力フラグ
				m_eDir  = cyviLix.clskMisc.enmDir.DIR___RIGHT;
				m_eDir_r= cyviLix.clskMisc.enmDir.DIR___LEFT;

				// On a fresh turn, rand(2) decides half the time to snap the yaw to a fixed value
				// just short of the far side, which changes where the turn below starts.
				if( checkState_old( ST___RIGHT_DIR ) == false && cyviLix.clskMath.rand( 2 ) != 0 )
					m_f32Rad_y = 3.1315928f;
			}
			else if( 0 > (m_sVel.X) ) // else ならゼロの時、前方向へ戻そうとしてしまう
			{
				resetState( ST___RIGHT_DIR ); // 左右入力フラグ
				m_eDir  = cyviLix.clskMisc.enmDir.DIR___LEFT;
				m_eDir_r= cyviLix.clskMisc.enmDir.DIR___RIGHT;

				if( checkState_old( ST___RIGHT_DIR ) == true && cyviLix.clskMath.rand( 2 ) != 0 )
					m_f32Rad_y = -.01f;
			}



			// On a rope, stick Y moves position directly: negative Y climbs at half speed and
			// positive Y slides down three times faster; with a push of 2 that is +1 or -3 per
			// frame.
			if( checkState( ST___GRIP | ST___GRIP_HANG ) == true  )
			{
				if( sSt.Y < 0 ) m_sPos.Y += sSt.Y * f32Vel2 * -.5f;
				else if( 0 < sSt.Y ) m_sPos.Y += sSt.Y * f32Vel2 * -1.5f;
		
				// Horizontal motion from velocity is undone on a rope, leaving only half-speed
				// stick drift.
				m_sPos.X = m_sPos_old.X;
				m_sPos.X += sSt.X * f32Vel2 * .5f * m_f32Mirror;

				// A vertical rope faces the model at rad_90 and clears the right flag, so the turn
				// below always pulls toward rad_180.
				if( checkState( ST___GRIP ) == true )
				{
					m_f32Rad_y = cyviLix.clskMath.rad_90;
					resetState( ST___RIGHT_DIR ); // 左右入力フラグ
				}
			}

			// Yaw moves toward 0 when facing right and toward rad_180 when facing left, at a rate
			// of m_of32Param_MeleeSec times the elapsed factor.
			if( checkState( ST___RIGHT_DIR ) == true )
				 	m_f32Rad_y = cyviLix.clskMath.LinearIpoEulerRad( m_f32Rad_y, 0         , m_of32Param_MeleeSec * m_f32Elapsed1_update ); // 方向転換
			else	m_f32Rad_y = cyviLix.clskMath.LinearIpoEulerRad( m_f32Rad_y, cyviLix.clskMath.rad_180, m_of32Param_MeleeSec * m_f32Elapsed1_update ); // 方向転換
		}






		/// <summary>
		/// ブロック移動
		/// </summary>
		private void hold()
		{
			// Acts only on the Y press and only once the HOLD skill is owned.
			if( m_rcPeripheral.cPadM.trig( clskPad.P_Y ) == false ) return;
			if( checkSkill( KL___HOLD ) == false ) return;

			// When not yet holding, starts the grab animation; the forward grab test in colli is
			// armed only when not on a rope.
			if( checkState( ST___HOLDING ) == false )
			{
				setState( ST___HOLD );
				
				if( checkState( ST___GRIP | ST___GRIP_HANG ) == false )
					setState( ST___HOLD_COLLI );

				m_f32MotionSec = 0;
				m_rcSoundMgr.play( "se_grip_0" );
			}
			else
			{
				// While holding, a press puts the block down, but not while on a rope; motion
				// clears ST___PUT after m_of32Param_HoldSec.
				if( checkState( ST___GRIP | ST___GRIP_HANG ) == false )
				{
					resetState( ST___HOLDING );
					setState( ST___PUT );
					m_f32MotionSec = 0;
					m_rcSoundMgr.play( "se_grip_0" );
				}
			}
		}



		/// <summary>
		/// 格闘
		/// </summary>
		private void melee()
		{
			// Acts only on the B press.
			if( m_rcPeripheral.cPadM.trig( clskPad.P_B ) == false ) return;

			// Down plus B with the JITANDA skill starts a stomp; without that skill the press
			// falls through to melee. An action already running is not restarted.
			if( (true == m_rcPeripheral.cPadM.beta( clskPad.P_A1_DOWN )) && checkSkill( KL___JITANDA ) )
			{
				if( checkState( ST___JITANDA ) == false )
				{
					setState( ST___JITANDA | ST___JITANDA_COLLI ); // ティロリロリロン
					m_f32MotionSec = 0;
				}
			}
			else if( checkSkill( KL___MELEE ) )
			{
				if( checkState( ST___MELEE ) == false )
				{
					setState( ST___MELEE | ST___MELEE_COLLI ); // ヒャッハー
					m_f32MotionSec = 0;
				}
			}
		}




		/// <summary>
		/// レインボー
		/// </summary>
		private void rainbow()
		{
			// The respawn timer runs only while a rainbow chip is held; one second after pickup
			// the chip goes back into the world.
			if( m_cMapChip_rainbow != null )
			{
				m_f32RainbowRespawnSec -= m_f32ElapsedSec_update;
				if( m_f32RainbowRespawnSec <= 0 )
				{
					m_rcWorldEditorMgr.cMapChip_list_add.Add( m_cMapChip_rainbow ); // レインボー戻す
					m_cMapChip_rainbow = null;
				}
			}


			// The rest runs only while the rainbow effect has time left.
			if( m_f32RainbowSec <= 0 ) return;

			m_f32RainbowSec -= m_f32ElapsedSec_update;
			// When the timer goes below zero the post effect is turned off and the respawn timer
			// zeroed.
			if( m_f32RainbowSec < 0 )
			{
				m_f32RainbowRespawnSec = 0;
				clsPostEffect.RS().bEnableRainbow = false;
			}



			// Draws the remaining seconds as red text rotated 90 degrees, offset from the player's
			// screen position, then resets the text rotation.
			Vector2  sPos_screen = Vector2.Zero;
			cyviLix.clskMisc.get3d2Screen2d( ref m_sPos, ref sPos_screen );
			cyviLix.clskMisc.GPC( Color.Red );
			cyviLix.clskMisc.GPR( cyviLix.clskMath.rad_90 );
			int s32X = ( (int)sPos_screen.X      ) +60;
			int s32Y = ( (int)sPos_screen.Y      ) -40;
			cyviLix.clskMisc.GP2( s32X, s32Y, "{0:0.0}", m_f32RainbowSec );
			cyviLix.clskMisc.GPR( 0 );
		}




		/// <summary>
		/// ジェットパック
		/// </summary>
		private void jetpack()
		{
			// Does nothing unless a jetpack has been picked up.
			if( checkState( ST___JET_PACK ) == false )
				return;



			// While A is held, adds thrust up to the speed limit, plays the engine sound on frames
			// whose counter bit 2 is clear and vibrates the pad.
			if( m_rcPeripheral.cPadM.beta( clskPad.P_A ) == true )
			{
				if( m_sVel.Y < m_of32Param_JetPackVelY_limit )
					m_sVel.Y += m_of32Param_JetPackVelY;

				if( ( m_rcSys.s32GameCnt & 2 ) == 0 ) m_rcSoundMgr.play( "se_jetpack_0" );
				m_rcPeripheral.setVibLR( 1, 0.15f );
			}



			// When jetpack time runs out the state ends and the respawn timer is zeroed, so the
			// block below returns the chip to the world in the same frame.
			m_f32JetPackSec -= m_f32ElapsedSec_update;
			if( m_f32JetPackSec <= 0 )
			{
				resetState( ST___JET_PACK );
				m_f32JetPackRespawnSec = 0;
			}



			if( m_cMapChip_jetpack != null )
			{
				m_f32JetPackRespawnSec -= m_f32ElapsedSec_update;
				if( m_f32JetPackRespawnSec <= 0 )
				{
					m_rcWorldEditorMgr.cMapChip_list_add.Add( m_cMapChip_jetpack ); // ジェットパック戻す
					m_cMapChip_jetpack = null;
				}
			}


			Vector2  sPos_screen = Vector2.Zero;
			cyviLix.clskMisc.get3d2Screen2d( ref m_sPos, ref sPos_screen );
			// The remaining seconds show green above 2 s and red below, drawn rotated -90 degrees
			// left of the player.
			if( 2.0f < m_f32JetPackSec ) cyviLix.clskMisc.GPC( Color.Green );
			else cyviLix.clskMisc.GPC( Color.Red );
			cyviLix.clskMisc.GPR( -cyviLix.clskMath.rad_90 );
			int s32X = ( (int)sPos_screen.X      ) -70;
			int s32Y = ( (int)sPos_screen.Y      ) +40;
			cyviLix.clskMisc.GP2( s32X, s32Y, "{0:0.0}", m_f32JetPackSec );
			cyviLix.clskMisc.GPR( 0 );



			m_rcParticleMgr.add(
			     clsParticleMgr.enmType.TP___JET_PACK
			   , ref m_sPos
			   , null
			   , cyviLix.clskMisc.enmDir.DIR___NONE
			);
		}





		/// <summary>
		/// ジャンプ
		/// </summary>
		private void jump()
		{
			// With a jetpack, A is used for thrust, so jumping is off.
			if( checkState( ST___JET_PACK ) == true )
				return;

			if( m_rcPeripheral.cPadM.trig( clskPad.P_A ) == false ) return;
			if( checkState( ST___GET ) == true ) return;



			// Jumping from a rope undoes this frame's vertical rope movement first.
			if( checkState( ST___GRIP | ST___GRIP_HANG ) == true  ) // 掴んだ時、ブロックから低くジャンプしない
				m_sPos.Y = m_sPos_old.Y;



			float  f32Vel = m_of32Param_JumpVelY * m_f32Elapsed1_update;

			// GROUND and WATER are from the previous colli, so a swimmer can always jump again;
			// both clear the double-jump flag.
			if( checkState( ST___GROUND | ST___WATER ) == true  )
			{
				resetState( ST___2JUMP );
				m_rcSoundMgr.play( "se_jump_1" );
			}
			else if( checkState( ST___2JUMP ) == false && checkSkill( KL___2JUMP ) == true  ) // 初回 2段目
			{
				setState( ST___2JUMP );
				if( m_sVel.Y < f32Vel ) m_sVel.Y = 0;
				else f32Vel *= .5f;

				m_rcSoundMgr.play( "se_jump_0" );
			}
			else return;

			m_sVel.Y += f32Vel;



			// Dashing adds 20% of horizontal speed to the jump, so a full dash speed of 4 adds
			// 0.8.
			if( checkState( ST___B_DASH ) == true )
				m_sVel.Y += Math.Abs( m_sVel.X ) * 0.2f;



			m_rcParticleMgr.add(
			      clsParticleMgr.enmType.TP___JUMP
			    , ref m_sPos
			    , null
			    , m_eDir
			    );
		}






		/// <summary>
		/// 重力
		/// </summary>
		private void grav()
		{
			// Gravity is scaled by the elapsed factor, which is halved in water.
			m_sVel.Y -= m_of32Param_gravity   * m_f32Elapsed1_update;

			// Falling speed is capped at 20; in water vertical speed is held between -2 and 20.
			if( checkState( ST___WATER ) == false )
					cyviLix.clskMisc.limitMin( ref m_sVel.Y, -20); // 落ちる速さ調整
			else	cyviLix.clskMisc.limit   ( ref m_sVel.Y, -2, 20 ); // 水中は限界速度以下にとどまる
		}






		/// <summary>
		/// プレイヤ ゲームオーバー判定
		/// </summary>
		/// <returns></returns>
		public  bool isDead()
		{
			// LT___NONE, LT___DEAD and LT___DEAD_WAIT all count as dead.
			if( eTaskMode <= (uint)enmTaskMode.LT___DEAD_WAIT ) return true;
			return false;
		}







		/// <summary>
		/// チェストを開ける
		/// </summary>
		/// <param name="rcMapChip"></param>
		public void setGetItem_treasure( clsMapChip rcMapChip )
		{
			// ST___GET blocks steering and jumping; zero yaw faces the model forward while the
			// item is shown.
			setState( ST___GET );
			m_f32MotionSec = 0;
			m_f32Rad_y = 0;
			m_sVel.X = .00001f; // 壁に寄る癖をなくす
			m_rcPeripheral.setVibLR( 7, 1.0f );

			// 何のアイテムか調べる
			cyviLix.clskMisc.SUPER_ASSERT( (int)rcMapChip.m_of32MoveParam <= clsWorldEditorMgr.t_oeBlockType_items.Length, 911755093u, "over item table" );
			// The item index is the chip's move parameter truncated to int.
			clsBlockInfo.enmBlockType  eType = clsWorldEditorMgr.t_oeBlockType_items[ (int)(rcMapChip.m_of32MoveParam) ];
			// Manual items each grant one skill; the final item instead sets ST___GET_FIN, which
			// motion turns into a game clear once the pickup ends. Other types grant nothing.
			switch( eType )
			{
			case    clsBlockInfo.enmBlockType.BT___MANUAL_MELEE  : setSkill( KL___MELEE); break;
			case    clsBlockInfo.enmBlockType.BT___MANUAL_HEART  : setSkill( KL___HEART); break;
			case    clsBlockInfo.enmBlockType.BT___MANUAL_JITANDA: setSkill( KL___JITANDA); break;
			case    clsBlockInfo.enmBlockType.BT___MANUAL_B_DASH : setSkill( KL___B_DASH); break;
			case    clsBlockInfo.enmBlockType.BT___MANUAL_HOLD   : setSkill( KL___HOLD); break;
			case    clsBlockInfo.enmBlockType.BT___MANUAL_KABE   : setSkill( KL___KABE); break;
			case    clsBlockInfo.enmBlockType.BT___MANUAL_2JUMP  : setSkill( KL___2JUMP); break;

			case    clsBlockInfo.enmBlockType.BT___MANUAL_FIN    : setState( ST___GET_FIN ); break; //ゲームクリア
			}



			// The chest is removed both from the world and from saved storage, so it stays opened.
			m_rcWorldEditorMgr.cMapChip_list_kill.Add( rcMapChip );            // 宝箱削除リストへコピー
			clsStorage.RS().deleteMapChip( rcMapChip );

			// A new chip of the item's type is spawned at the player; motion floats it above the
			// head until the pickup ends.
			m_rcMapChip_gotItem =  new clsMapChip( ref m_sPos, eType ); // 持つアイテム生成
			m_rcWorldEditorMgr.cMapChip_list_add.Add( m_rcMapChip_gotItem );


			m_rcCamera.eMode = clsCamera.enmMode.CM___GAME_ZOOM_UP;

			m_rcSoundMgr.play( "se_open_0" );
			m_rcSoundMgr.play( "se_getItem_1" );

			clsPostEffect.RS().setGlareDef( clsPostEffect.EGLARELIBTYPE.GLT_NATURAL );
		}







		/// <summary>
		/// レインボー
		/// </summary>
		/// <param name="rcMapChip"></param>
		public void setGetItem_rainbow( clsMapChip rcMapChip )
		{
			// A rainbow chip still waiting to respawn is returned before the new one replaces it.
			if( m_cMapChip_rainbow != null )
			{
				m_rcWorldEditorMgr.cMapChip_list_add.Add( m_cMapChip_rainbow ); // 透明壁戻す
				m_cMapChip_rainbow = null;
			}



			// Gives 5 s of rainbow; the picked chip comes back one second later through rainbow.
			m_f32RainbowSec        = m_of32Param_rainbow_sec;
			m_f32RainbowRespawnSec = 1;
			m_cMapChip_rainbow = new clsMapChip( rcMapChip );
			clsPostEffect.RS().bEnableRainbow = true;
		}



		/// <summary>
		/// ジェットパック
		/// </summary>
		/// <param name="rcMapChip"></param>
		public void setGetItem_jetpack( clsMapChip rcMapChip )
		{
			if( m_cMapChip_jetpack != null )
			{
				m_rcWorldEditorMgr.cMapChip_list_add.Add( m_cMapChip_jetpack ); // 透明壁戻す
				m_cMapChip_jetpack = null;
			}



			setState( ST___JET_PACK );
			// Jetpack duration comes from the picked chip's move parameter, with the same one
			// second respawn delay.
			m_f32JetPackSec        = rcMapChip.m_of32MoveParam;
			m_f32JetPackRespawnSec = 1;
			m_cMapChip_jetpack = new clsMapChip( rcMapChip );
		}



		/// <summary>
		/// ゲームクリア
		/// </summary>
		public void setGameClear()
		{
			// A 7 s white fade starts; update flags bGameClear for the game manager once that fade
			// has finished.
			cyviLix.clskFade.t_add( cyviLix.clskFade.enmMode.MD___IN, 7.0f, Color.White, true );

			eTaskMode = (uint)enmTaskMode.LT___GAME_CLEAR;

			clsSeqMgr.RS().s32ClearCnt++;

			// Counts the clear and asks storage to save.
			clsStorage.RS().reqSave();
		}




		/// <summary>
		/// 更新
		/// </summary>
		override public void update()
		{
			// A debug freeze skips the whole frame, base.update included.
			if( checkState( ST___FREEZE_DEBUG ) == true ) return; // デバッグ停止操作

			// Water slows this frame's elapsed factor for all later steps and emits a bubble every
			// 32 frames.
			if( checkState( ST___WATER ) == true )
			{
				m_f32Elapsed1_update *= m_of32Param_waterSlowly; // 水中はスロー
				if( (m_rcSys.s32GameCnt & 0x1f) == 0 ) m_rcParticleMgr.add( clsParticleMgr.enmType.TP___BUBBLE, ref m_sPos, null, m_eDir_r );
			}

			switch( eTaskMode )
			{
				// First update: fetches the world editor manager and runs a full restart.
				case (uint)enmTaskMode.LT___NONE:
				{	m_rcWorldEditorMgr = clsWorldEditorMgr.RS();
					restart( true );
					break;
				}
				case (uint)enmTaskMode.LT___GAME_CLEAR:
				case (uint)enmTaskMode.LT___PLAY:
					// Game clear keeps running play logic so the player can still move during the
					// final fade.
					if( eTaskMode == (uint)enmTaskMode.LT___GAME_CLEAR && cyviLix.clskFade.RS().isMaxAndDead() == true )
						clsGameMgr.RS().bGameClear = true;

					// These flags are from the previous colli. Airborne with no action, the model
					// spins about Z by the game counter; hanging from a horizontal rope it is
					// tipped 90 degrees and flipped; otherwise only the yaw applies.
					if( checkState( ST___GROUND | ST___MELEE | ST___JITANDA | ST___KABE | ST___HOLD | ST___PUT | ST___GET | ST___JET_PACK ) == false )
						m_sMatrix_rot = Matrix.CreateRotationZ( m_rcSys.f32GameCnt * m_of32Param_AirRotZ * m_f32Elapsed1_update )
						              * Matrix.CreateRotationY( m_f32Rad_y );
					else if( checkState( ST___GRIP_HANG ) == true )
						m_sMatrix_rot =   Matrix.CreateRotationZ( cyviLix.clskMath.rad_90 )
						               *  Matrix.CreateRotationY( cyviLix.clskMath.rad_180 + m_f32Rad_y );
					else
						m_sMatrix_rot =   Matrix.CreateRotationY( m_f32Rad_y );
					break;
				// While dead, the HUD draws its black belt; after m_of32DeadWaitSec the red fade
				// starts and the task mode is advanced. The return skips all play steps.
				case (uint)enmTaskMode.LT___DEAD:
				{	clsHud.RS().s32RenderBlackBeltFrame = 1;
					m_f32DeadSec += m_f32ElapsedSec_update;
					if( m_of32DeadWaitSec < m_f32DeadSec )
					{
						cyviLix.clskFade.t_add( cyviLix.clskFade.enmMode.MD___IN, m_of32DeadFadeSec, Color.Red, true );
						addTaskMode();
					}
					return;
				}
				case (uint)enmTaskMode.LT___DEAD_WAIT:
				{	
					clsHud.RS().s32RenderBlackBeltFrame = 1;
					// Once the fade finishes, a life is used. Starting from 4 lives, the deaths
					// leave 3, 2, 1 and 0 with a respawn each time; the fifth leaves -1 and opens
					// the continue prompt in the language picked by s32Language.
					if( cyviLix.clskFade.RS().isMaxAndDead() == true )
					{
						if( 0 <= (--m_s32Men) )
							restart( false );
						else
						{
							string[] acStr={
								  "ゲームオーバー ツヅケル？"
								, "gameover continue?"
							};
							clsGameMgr.RS().cOkNo = new clsPause( acStr[m_rcSys.s32Language ] );
						}
					}
					return;
				}
			}

			// Order matters: operate sets facing and dash before jump reads them, grav runs before
			// colli so landing can zero the fall, and motion reads the flags colli just set.
			operate();
			hold();
			melee();
			rainbow();
			jetpack();
			jump();
			grav();

			colli();

			calcHp();
			motion();

			base.update();
		}






		/// <summary>
		/// 体力回復
		/// </summary>
		private void calcHp()
		{
			// Regenerates 10 HP per second up to the maximum; after a 60 point hit from full, HP
			// is back to full in 6 s.
			if( m_f32Hp < m_of32Param_MaxHp )
			{
				m_f32Hp += m_f32ElapsedSec_update * 10;

				cyviLix.clskMisc.limit( ref m_f32Hp, 0, m_of32Param_MaxHp );
			}
		}






		/// <summary>
		/// ダメージ
		/// </summary>
		/// <param name="rcMapChip_out_nullable"></param>
		private void setDamage( clsMapChip rcMapChip_out_nullable )
		{
			// During rainbow, touching a chip changes that chip instead of hurting the player; a
			// null chip, such as falling off the map, still deals damage.
			if( 0 < m_f32RainbowSec && null != rcMapChip_out_nullable ) // レインボー中は
			{
				m_rcWorldEditorMgr.changeMapChip( rcMapChip_out_nullable, true, m_eDir );
				return;
			}



			// While the damage timer runs, further hits do nothing.
			if( 0 < m_f32DamageSec ) return;
			m_rcPeripheral.setVibLR( 8, 1.0f );

			setState( ST___DAMAGE );



			// Knockback pushes away from the chip; with no chip the push is always toward -X.
			if(  ( null != rcMapChip_out_nullable ) && ( rcMapChip_out_nullable.m_sPos.X < m_sPos.X ) )
					m_sVel.X += m_of32Param_damageVelX;
			else	m_sVel.X -= m_of32Param_damageVelX;
			m_sVel.Y += m_of32Param_damageVelY;
			m_f32DamageSec = m_of32Param_damageSec;



			// Without HEART one hit empties HP; with it a full-HP player survives one hit at 40.
			if( checkSkill( KL___HEART ) == true  ) m_f32Hp -= m_of32Param_damage_half;
			else                              m_f32Hp -= m_of32Param_damage_one;



			// 音と得点
			m_rcSoundMgr.play( "se_damage_0" );
			// Goes through the s32Score setter, so a red -1 popup is shown.
			s32Score --;
			// At zero HP the task mode becomes LT___DEAD and the intro model shatters into
			// particles at the player.
			if( m_f32Hp <= 0 )
			{
				eTaskMode = (uint)enmTaskMode.LT___DEAD;
				m_rcParticleMgr.add( clsParticleMgr.enmType.TP___COPY_BROKEN, ref m_sPos, m_cBlocks[ (int)enmMotionNo.MN___NON_OPT_START0 ], m_eDir_r );
				m_rcSoundMgr.play( "se_dead_0" );
			}



		}




		
		/// <summary>
		/// 水中Setter
		/// </summary>
		private void setWater()
		{
			// ST___WATER was cleared at the start of colli, so this sets it anew each frame.
			setState( ST___WATER );

			// Only on entering water: splash, vibration and a cut to 35% of vertical speed.
			if( checkState_old( ST___WATER ) == false )
			{
				m_rcParticleMgr.add(
				     clsParticleMgr.enmType.TP___JUMP
				   , ref m_sPos
				   , null
				   , m_eDir );
				m_rcPeripheral.setVibLR( 6, 1.0f );
				m_sVel.Y *= .35f; // 落下速度を抑える
			}
		}





		/// <summary>
		/// カベ貼り付き
		/// </summary>
		private void setKabe()
		{
			// Wall cling needs the KABE skill.
			if( checkSkill( KL___KABE ) == false ) return;



			if( checkState_old( ST___KABE ) == false )
				m_rcSoundMgr.play( "se_grip_0" );
			// Setting GROUND as well lets jump treat the wall like a floor.
			setState( ST___GROUND | ST___KABE ); // 入力は左右キーではない

			// Zero vertical speed holds the player on the wall; sweat particles and vibration come
			// every 32 frames.
			m_sVel.Y = 0;

			if( 0 == ( (m_rcSys.s32GameCnt) & 0x1f ) )
			{
				m_rcParticleMgr.add( clsParticleMgr.enmType.TP___SWEAT, ref m_sPos, null, m_eDir );
				m_rcPeripheral.setVibLR( 6, 1.0f );
			}
		}







		/// <summary>
		/// 当たり
		/// </summary>
		private void colli()
		{
			// These flags are re-derived each frame from what the player touches now.
			resetState( ST___GROUND | ST___GRIP | ST___GRIP_HANG | ST___KABE | ST___WATER | ST___FREEZE );
			// Collision always uses the WALK0 model's half sizes, whatever motion is shown.
			clsBlocks  cBlocks = m_cBlocks[ (int)enmMotionNo.MN___WALK0 ];



			// ■■■ 自身と当たっているマップチップ状態との反応処理 ■■■

			clsMapChip  rcMapChip;
			// Predicted position; its direction from the old position picks which checks run.
			Vector3  sPos_next = m_sPos + m_sVel;



			// MapChip当たり判定
			if( sPos_next.Y < m_sPos_old.Y )
			{
				// Moving down: probe 2 units below with the half width shrunk by 2, so walls
				// beside the player are not taken as floor.
				Vector3  sPos_check=new Vector3(
					 m_sPos.X
					, m_sPos.Y - 2
					, m_sPos.Z
				);

				if( true == m_rcWorldEditorMgr.checkColliMapChip_visible_render(
					     ref sPos_check
					   , cBlocks.s32BdX_h - 2
					   , (float)cBlocks.s32BdY_h
					   , out rcMapChip
					   , clsBlockInfo.BS___HIT | clsBlockInfo.BS___GET
					   )
				&&  ( false == m_rcWorldEditorMgr.getStateMapChip( rcMapChip ) )
				)
				{
					// 乗れるかどうか手前に判断フラグがあって
					bool bRide = true;

					// Only the first matching case in this chain applies. A chip that damages from
					// above hurts the player, and enemies of that kind cannot be stood on.
					if( cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___DAMAGE_U) )
					{
						if( (cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ENEMY ))  )
						{
							bRide = false;
						}

						setDamage( rcMapChip );
					}
					else if( clsBlockInfo.enmBlockType.BT___OBJ_JUMP_0 == rcMapChip.m_orcBlockInfo.m_oeBlockType )
					{
						bRide = false;

						// 下から上に跳ねる処理
						m_sPos.Y = rcMapChip.m_sPos.Y + ( rcMapChip.m_cBlocks.s32BdY_h + cBlocks.s32BdY_h );
						if( m_rcPeripheral.cPadM.beta( clskPad.P_A ) == true  )
								 m_sVel.Y = m_of32Param_ObjJumpVelY_big;
						else	 m_sVel.Y = m_of32Param_ObjJumpVelY;
						m_rcPeripheral.setVibLR( 7, 1.0f );
						resetState( ST___2JUMP );

						m_rcParticleMgr.add(
						      clsParticleMgr.enmType.TP___JUMP
						    , ref m_sPos
						    , null
						    , m_eDir
						    );

						m_rcSoundMgr.play("se_jumpdai_0");
					}
					else if( cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___HEAD_DEAD ) )
					{
						bRide = false;

						// A stompable chip is changed downward and the player bounces to 6 with A
						// or 4 without.
						m_sPos.Y = rcMapChip.m_sPos.Y + ( rcMapChip.m_cBlocks.s32BdY_h + cBlocks.s32BdY_h );
						m_rcWorldEditorMgr.changeMapChip( rcMapChip, true, cyviLix.clskMisc.enmDir.DIR___DOWN );
						if( m_rcPeripheral.cPadM.beta( clskPad.P_A ) == true )
								 m_sVel.Y = m_of32Param_ObjHeadDeadVelY_big;
						else     m_sVel.Y = m_of32Param_ObjHeadDeadVelY;
						m_rcPeripheral.setVibLR( 7, 1.0f );
						resetState( ST___2JUMP );
					}
					else if( true == checkState( ST___JITANDA_COLLI )
						  && enmMotionNo.MN___JITANDA1 == m_eMotionNo
					)
					{
						m_rcWorldEditorMgr.changeMapChip( rcMapChip, true, cyviLix.clskMisc.enmDir.DIR___DOWN );
						resetState( ST___JITANDA_COLLI );
					}
					else if( clsBlockInfo.enmBlockType.BT___OBJ_BOX_FREEZER_0 == rcMapChip.m_orcBlockInfo.m_oeBlockType )
					{
						// A freezer block sets the slippery braking used by the next operate.
						setState( ST___FREEZE );
					}
					else if( cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ENEMY ) && 0 < m_f32RainbowSec )
					{
						// During rainbow, landing on an enemy sends it to setDamage, whose rainbow
						// branch changes the chip instead of hurting the player.
						setDamage( rcMapChip );
					}


					// 乗る時の処理
					if( bRide == true  )
					{
						// 地形が動いたら、そこへ移動のオフセットを足す
						float of32Offset_x = rcMapChip.m_sPos.X - rcMapChip.m_sPos_old.X;
						// Standing on a moving chip carries the player by that chip's X movement
						// this frame.
						if( 0 != of32Offset_x ) m_sPos.X += rcMapChip.m_sPos.X - rcMapChip.m_sPos_old.X;


						// 下から上に跨る
						m_sPos.Y = rcMapChip.m_sPos.Y + ( rcMapChip.m_cBlocks.s32BdY_h + cBlocks.s32BdY_h );
						m_sVel.Y = 0;
						// Landing particle and sound fire only on the frame the player lands.
						if( checkState_old( ST___GROUND ) == false )
						{
							m_rcParticleMgr.add(
							    clsParticleMgr.enmType.TP___JUMP
							    , ref m_sPos
							    , null
							    , m_eDir
							);
							m_rcSoundMgr.play( "se_land_0" );
						}
						setState( ST___GROUND );
						resetState( ST___2JUMP );
					}
				}
			}
			else if( m_sPos_old.Y < sPos_next.Y )
			{
				// Moving up: probe 2 units above for a ceiling chip.
				Vector3  sPos_check=new Vector3(
					 m_sPos.X
					, m_sPos.Y + 2
					, m_sPos.Z
				);

				if( true == m_rcWorldEditorMgr.checkColliMapChip_visible_render(
					     ref sPos_check
					   , cBlocks.s32BdX_h - 2
					   , (float)cBlocks.s32BdY_h
					   , out rcMapChip
					   , clsBlockInfo.BS___HIT | clsBlockInfo.BS___GET, ST___HOLD )
				)
				{
					if( m_rcWorldEditorMgr.getStateMapChip( rcMapChip ) == false )
					{
						bool bRide = true;

						if( true == cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___DAMAGE_LRD ) )
						{
							if( (cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ENEMY ))  )
							{
								bRide = false;
							}
							setDamage( rcMapChip );
						}

						// A ceiling bonk places the player just below the chip, stops upward speed
						// and changes the chip upward.
						if( bRide == true  )
						{
							m_sPos.Y = rcMapChip.m_sPos.Y - ( rcMapChip.m_cBlocks.s32BdY_h + cBlocks.s32BdY_h );
							m_sVel.Y = 0;
							m_rcWorldEditorMgr.changeMapChip( rcMapChip, false, cyviLix.clskMisc.enmDir.DIR___UP );
						}
					}
				}
				else if( true == checkState_old( ST___GRIP ) && ( false == m_rcWorldEditorMgr.checkColliMapChip_visible_render(
					    ref sPos_check
					  , cBlocks.s32BdX_h - 2
					  , (float)cBlocks.s32BdY_h
					  , out rcMapChip
					  , clsBlockInfo.BS___GRIP
					  )
				  )
				)
				{
					m_sPos.Y = m_sPos_old.Y;
				}
			}



			// ■■■ 自身と当たっているマップチップ状態との反応処理 ■■■
			sPos_next = m_sPos + m_sVel;
			// Horizontal checks use a prediction recomputed from the velocity left after the
			// vertical pass.
			rcMapChip = null;



			// When X is unchanged both sides are tested, so a chip on either side still blocks.
			if( m_sPos_old.X < sPos_next.X || m_sPos_old.X == sPos_next.X )                                         // Right  // 同時の時、とちらか一回 hit して欲しい
			{
				Vector3  sPos_check=new Vector3(
					 m_sPos.X + 2
					,m_sPos.Y
					,m_sPos.Z
				);

				if( m_rcWorldEditorMgr.checkColliMapChip_visible_render(
				 	ref sPos_check
				  , (float)cBlocks.s32BdX_h
				  , (float)cBlocks.s32BdY_h - 2
				  , out rcMapChip
				  , clsBlockInfo.BS___HIT | clsBlockInfo.BS___GET, ST___HOLD )
				)
				{
					if( m_rcWorldEditorMgr.getStateMapChip( rcMapChip ) == false )
					{
						bool bRide = true;

						if( true == cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___DAMAGE_LRD ) )
						{
							if( (cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ENEMY )) ) 
							{
								bRide = false;
							}

							setDamage( rcMapChip );
						}

						if( bRide == true  )
						{
							// Places the player left of the chip with a 1 unit gap: X = chip X -
							// (chip half width + own half width) - 1.
							m_sPos.X = rcMapChip.m_sPos.X - ( rcMapChip.m_cBlocks.s32BdX_h + cBlocks.s32BdX_h ) -1;
							m_sVel.X = 0;

							// 当たった時の処理
							if( m_sPos_old.X < sPos_next.X
							 && cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___KABE ) == true
							 && 0 > m_sVel.Y // カベにぶつかりながら Y方向も下向きに移動し、壁掴み入力をしていると、壁はりつく。この処理は下降中でないと起こさないように
							 && false == checkState( ST___GROUND | ST___KABE ) // ループ中止
							)
								setKabe();
						}
					}
				}
			}
			if( sPos_next.X < m_sPos_old.X || m_sPos_old.X == sPos_next.X )                                         // Left   // 同時の時、とちらか一回 hit して欲しい
			{
				Vector3  sPos_check=new Vector3(
					m_sPos.X - 2,
					m_sPos.Y,
					m_sPos.Z
				);

				if( m_rcWorldEditorMgr.checkColliMapChip_visible_render(
			        ref sPos_check
				  , (float)cBlocks.s32BdX_h
				  , (float)cBlocks.s32BdY_h - 2
				  , out rcMapChip
				  , clsBlockInfo.BS___HIT | clsBlockInfo.BS___GET, ST___HOLD )
				)
				{
					if( m_rcWorldEditorMgr.getStateMapChip( rcMapChip ) == false )
					{
						bool bRide = true;
						if( cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___DAMAGE_LRD ))
						{
							if( (cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ENEMY ) ))
								bRide = false;
							setDamage( rcMapChip );
						}
						if( bRide == true  )
						{
							// Mirror of the right side: placed right of the chip with a 1 unit
							// gap.
							m_sPos.X = rcMapChip.m_sPos.X + ( rcMapChip.m_cBlocks.s32BdX_h + cBlocks.s32BdX_h ) +1;
							m_sVel.X = 0;

							// 当たった時の処理
							if( sPos_next.X < m_sPos_old.X
							 && cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___KABE ) == true
							 && 0 > m_sVel.Y // カベにぶつかりながら Y方向も下向きに移動し、壁掴み入力をしていると、壁はりつく。この処理は下降中でないと起こさないように
							 && false == checkState( ST___GROUND | ST___KABE ) // ループ中止
							)
								setKabe();
						}
					}
				}
			}

			// A last overlap test at the resolved position still hurts the player if a damaging
			// chip is overlapped.
			if( null != rcMapChip ) // XY両方ヒットした時は、ブロックが押されたままになっていると思うので、その場合はここで戻す
			{
				Vector3  sPos_check=new Vector3(
					     m_sPos.X
					   , m_sPos.Y
					   , m_sPos.Z
				);
				if( m_rcWorldEditorMgr.checkColliMapChip_visible_render(
					     ref sPos_check
					   , (float)cBlocks.s32BdX_h
					   , (float)cBlocks.s32BdY_h - 2
					   , out rcMapChip
					   , clsBlockInfo.BS___HIT | clsBlockInfo.BS___GET, ST___HOLD )
				&&  ( false == m_rcWorldEditorMgr.getStateMapChip( rcMapChip ) )
				)
				{
					 if( cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___DAMAGE_LRD ) )
					{
						setDamage( rcMapChip );
					}
				}
			}



			// 格闘・掴み 前方判定
			if( checkState( ST___MELEE_COLLI | ST___HOLD_COLLI ) == true )
			{
				float  f32Dir = 1;
				if( checkState( ST___RIGHT_DIR ) == false ) f32Dir = -1;

				Vector3  sPos_check=new Vector3(
					     m_sPos.X + 8 * f32Dir
					   , m_sPos.Y
					   , m_sPos.Z
				);
				if( m_rcWorldEditorMgr.checkColliMapChip_visible_render(
					     ref sPos_check
					   , (float)cBlocks.s32BdX_h
					   , (float)cBlocks.s32BdY_h - 2
					   , out rcMapChip
					   , clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE )
				&&  ( false == m_rcWorldEditorMgr.getStateMapChip( rcMapChip ) )
				)
				{
					// A grab on a holdable chip marks both sides; motion turns ST___HOLD_GET into
					// ST___HOLDING when the grab animation ends.
					if( checkState( ST___HOLD_COLLI ) == true && cyviLix.clskMisc.checkBit_b( rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___HOLD ) )
					{
						resetState( ST___HOLD_COLLI );
						setState( ST___HOLD_GET );
						rcMapChip.setState( ST___HOLD );
					}
					else if( checkState( ST___MELEE_COLLI ) == true )
					{
						// A melee hit changes the chip in the facing direction and clears the
						// flag, so each swing affects one chip.
						m_rcWorldEditorMgr.changeMapChip( rcMapChip, true, m_eDir );
						resetState( ST___MELEE_COLLI );
					}
				}
			}



			// ロープ
			if( m_sVel.Y <= 0
			 && m_rcWorldEditorMgr.checkColliMapChip_visible_render(
				     ref m_sPos
				   , (float)cBlocks.s32BdX_h
				   , (float)cBlocks.s32BdY_h
				   , out rcMapChip
				   , clsBlockInfo.BS___GRIP )
			)
			{
				resetState( ST___2JUMP );

				if( clsBlockInfo.enmBlockType.BT___OBJ_ROPE_X_0 == rcMapChip.m_orcBlockInfo.m_oeBlockType )
				{
					// On a horizontal rope the player hangs 5 units below it, unless down is held
					// without left or right, which lets the player drop through.
					if( m_rcPeripheral.cPadM.beta( clskPad.P_A1_DOWN ) == false || m_rcPeripheral.cPadM.beta( clskPad.P_A1_RIGHT | clskPad.P_A1_LEFT ) == true )
					{
						m_sPos.Y = rcMapChip.m_sPos.Y - 5;
						setState( ST___GRIP_HANG );
						m_sVel.Y = 0;
						setState( ST___GROUND );
						if( checkState_old( ST___GRIP | ST___GRIP_HANG ) == false )
							m_rcSoundMgr.play( "se_grip_0" );
					}
				}
				else
				{
					// On a vertical rope the player is centred on it. Both rope kinds set GROUND
					// so jump is allowed from them.
					setState( ST___GRIP );
					if( clsBlockInfo.enmBlockType.BT___OBJ_ROPE_Y_0 == rcMapChip.m_orcBlockInfo.m_oeBlockType )
						m_sPos.X = rcMapChip.m_sPos.X;
					m_sVel.Y = 0;
					setState( ST___GROUND );
					if( checkState_old( ST___GRIP | ST___GRIP_HANG ) == false )
						m_rcSoundMgr.play( "se_grip_0" );
				}
			}



			// ブロック特殊効果
			if( 0 != m_sVel.X || 0 != m_sVel.Y )
			{
				// 水中ブロックにあるかどうか
				if( true == m_rcWorldEditorMgr.checkColliMapChip_visible_render(
				 	   ref m_sPos
				  , (float)cBlocks.s32BdX_h
				  , (float)cBlocks.s32BdY_h
				  , out rcMapChip
				  , clsBlockInfo.BS___WATER ) )
				{
					setWater();
				}

				// Leaving water restores the double jump and splashes.
				if( true == checkState_old( ST___WATER ) && false == checkState( ST___WATER ) )
				{
					resetState( ST___2JUMP );
					m_rcParticleMgr.add(
					    clsParticleMgr.enmType.TP___JUMP
					    , ref m_sPos
					    , null
					    , m_eDir
					    );
					m_rcPeripheral.setVibLR( 6, 1.0f );
				}
			}



			// ■■■ マップ端 ■■■
			if( m_sPos.Y <= fRadius_H_h ) // 落ちたら
			{
				if( m_sPos_old.Y > fRadius_H_h ) clsSoundMgr.RS().play( "se_pyuuuuu" );
				setDamage( null );
			}
		}




		/// <summary>
		/// モーション
		/// </summary>
		private void motion()
		{
			// Counts real seconds; water slowing does not affect it.
			m_f32MotionSec += m_f32ElapsedSec_update;


			// schedule 1st
			if( checkState( ST___GROUND ) == false && checkState( ST___MELEE | ST___JITANDA ) == false )
				m_eMotionNo = enmMotionNo.MN___WALK0;
			//schedule 2nd
			if( checkState( ST___DAMAGE ) == true && m_of32Param_damageAnimSec < m_f32DamageSec  )  // モーションでなくダメージフラグ自体に
			{
				m_eMotionNo = enmMotionNo.MN___DAMAGE0;
				m_rcParticleMgr.add(
				     clsParticleMgr.enmType.TP___BLOOD
				   , ref m_sPos, null, m_eDir
				);
				return;
			}
			//schedule 3rd
			if( checkState( ST___GET ) == true ) // 取得中はモーションより優先
			{
				m_eMotionNo = enmMotionNo.MN___GET0;
				// The item floats just above the head: player Y plus GET0's half height plus the
				// item's half height.
				m_rcMapChip_gotItem.m_sPos.Y = m_sPos.Y + m_cBlocks[ (int)m_eMotionNo ].s32BdY_h + m_rcMapChip_gotItem.m_cBlocks.s32BdY_h;
				m_rcMapChip_gotItem.updateWorldMatrix();
				float of32GetSec = m_of32Param_GetSec;
				// Manual items wait 2 s and others 0.75 s; after that the HUD shows the button and
				// an A press ends the pickup.
				if( m_rcMapChip_gotItem.m_orcBlockInfo.m_oeBlockType < clsBlockInfo.enmBlockType.BT___MANUAL_START ) of32GetSec = m_of32Param_GetSecL;
				if( of32GetSec < m_f32MotionSec )
				{
					if( m_rcPeripheral.cPadM.trig( clskPad.P_A ) )
					{
						m_eMotionNo = enmMotionNo.MN___WALK0;
						resetState( ST___GET );
						m_rcWorldEditorMgr.getStateMapChip( m_rcMapChip_gotItem );
						m_rcMapChip_gotItem = null;
						m_rcCamera.setGameMode();

						clsHud.RS().bRenderButton = false;
						clsPostEffect.RS().setGlareDef( clsPostEffect.EGLARELIBTYPE.GLT_FILTER_CROSSSCREEN );

						// The final item ends the game once its pickup is closed.
						if( checkState( ST___GET_FIN ) == true )
							setGameClear();
					}
					else
					{
						clsHud.RS().bRenderButton = true;
					}
				}
			}

			//schedule 4th
			else if( checkState( ST___MELEE ) == true )
			{
				// On entry to melee, rand(2) picks punch or kick with its sound; the attack ends
				// after 0.15 s.
				if( m_eMotionNo != enmMotionNo.MN___MELEE0 && m_eMotionNo != enmMotionNo.MN___KICK0 )
				{
					if( cyviLix.clskMath.rand( 2 ) != 0 )
					{
						m_eMotionNo = enmMotionNo.MN___MELEE0;
						m_rcSoundMgr.play( "se_melee_2" );
					}
					else
					{
						m_eMotionNo = enmMotionNo.MN___KICK0;
						m_rcSoundMgr.play( "se_melee_1" );
					}
				}
				if( m_of32Param_MeleeSec < m_f32MotionSec  )
				{
					m_eMotionNo = enmMotionNo.MN___WALK0;
					resetState( ST___MELEE | ST___MELEE_COLLI );
				}
			}
			else if( checkState( ST___JITANDA ) == true )
			{
				// Stomp runs as two 0.1 s phases; colli's stomp hit is active only in the second.
				if( m_eMotionNo != enmMotionNo.MN___JITANDA0 && m_eMotionNo != enmMotionNo.MN___JITANDA1 ) 
				{
					m_eMotionNo = enmMotionNo.MN___JITANDA0;
					m_rcSoundMgr.play( "se_melee_1" );
				}


				if( m_of32Param_JitandaSec < m_f32MotionSec  )
				{
					if( m_eMotionNo == enmMotionNo.MN___JITANDA0 )
					{
						m_eMotionNo = enmMotionNo.MN___JITANDA1;
						m_f32MotionSec = 0;
					}
					else
					{
						m_eMotionNo = enmMotionNo.MN___WALK0;
						resetState( ST___JITANDA | ST___JITANDA_COLLI );
					}
				}
			}


			else if( checkState( ST___HOLD | ST___PUT ) == true )
			{
				m_eMotionNo = enmMotionNo.MN___HOLD0;

				// Grab and put end after 0.2 s; a successful grab becomes ST___HOLDING.
				if( m_of32Param_HoldSec < m_f32MotionSec )
				{
					if( checkState( ST___HOLD_GET ) == true )
					{
						setState( ST___HOLDING );
					}
					resetState( ST___HOLD | ST___HOLD_COLLI | ST___HOLD_GET | ST___PUT );
				}
			}

			else if( checkState( ST___GRIP | ST___GRIP_HANG ) == true )
			{
				if( ( m_eMotionNo != enmMotionNo.MN___GRIP0 && m_eMotionNo != enmMotionNo.MN___GRIP1 )
				 || ( m_sPos.X != m_sPos_old.X || m_sPos.Y != m_sPos_old.Y )
				)
				{
					// Rope frames switch faster when moving: frame time = 0.5 - 0.5 times the
					// distance moved this frame, held between 0.1 and 0.5. Example: moving 0.6
					// gives 0.2 s.
					float f32GripSec = .5f - ( Math.Abs( m_sPos.X - m_sPos_old.X ) + Math.Abs( m_sPos.Y - m_sPos_old.Y ) ) * .5f;
					cyviLix.clskMisc.limit( ref f32GripSec, m_of32Param_JitandaSec, .5f );

					if( f32GripSec < m_f32MotionSec )
					{
						m_f32MotionSec = 0;
						// GRIP1 follows GRIP0 only when not moving down, and the grip sound plays
						// on that change or when sliding down.
						if( m_eMotionNo == enmMotionNo.MN___GRIP0 && m_sPos_old.Y <= m_sPos.Y )
						{
							m_eMotionNo = enmMotionNo.MN___GRIP1;
							m_rcSoundMgr.play( "se_grip_0" );
						}
						else
						{
							m_eMotionNo = enmMotionNo.MN___GRIP0;
							if( m_sPos.Y < m_sPos_old.Y )
								m_rcSoundMgr.play( "se_grip_0" );
						}
					}
				}
			}

			else if( checkState( ST___KABE ) == true )
			{
				m_eMotionNo = enmMotionNo.MN___KABE0;
			}



			else if( checkState( ST___JET_PACK ) == true )
			{
				m_eMotionNo = enmMotionNo.MN___JET_PACK0;
			}

			else if( checkState( ST___GROUND ) == true )
			{
				if( m_eMotionNo != enmMotionNo.MN___WALK0 && m_eMotionNo != enmMotionNo.MN___WALK1 ) 
					m_eMotionNo = enmMotionNo.MN___WALK0;

				// Walk frame time is 0.15 s divided by speed, with dash counting as speed 4.
				// Example: speed 2 gives 0.075 s and dash 0.0375 s.
				float of32XVel = Math.Abs( m_sVel.X );
				if( checkState( ST___B_DASH ) == true ) of32XVel = 4;

				if( 0.01f <= of32XVel )
				{ // 遅いときはとことん遅く、速いときはとことん速いのでパラメータは一つで十分

					if( m_of32Param_MeleeSec / of32XVel < m_f32MotionSec  )
					{
						m_f32MotionSec = 0;
						// XOR with WALK1 (value 1) toggles WALK0 and WALK1.
						m_eMotionNo ^= enmMotionNo.MN___WALK1;
					}
				}
				else
				{
					// Standing still sets the timer high, so the first step changes frame at once.
					m_f32MotionSec = 10;
				}
			}
		}







		/// <summary>
		/// 描画
		/// </summary>
		override public void render()
		{
			// ブロック描画
			clsBlocks  cBlocks = m_cBlocks[ (int)(m_eMotionNo) ];	List<clsSetBlock>  cList = cBlocks.sSetBlockList;	cBlocks.setVb();

			// Nothing is drawn in the dead modes or LT___NONE.
			if( eTaskMode < (uint)enmTaskMode.LT___PLAY ) return;



			if( 0 < m_f32DamageSec )
			{
				// The damage timer runs here, so invulnerability ends on a drawn frame, when
				// ST___DAMAGE is also cleared.
				m_f32DamageSec -= m_f32ElapsedSec_update;

				if( m_f32DamageSec <= 0 )
					resetState( ST___DAMAGE );


				// Blinks by hiding the player on frames where counter bit 4 is clear, four frames
				// out of every eight.
				if( 0 == ( m_rcSys.s32GameCnt & 4 ) ) return; // 点滅
			}


			if( 0 < m_f32RainbowSec )
			{
				if( 0 == ( m_rcSys.s32GameCnt & 4 ) ) return; // 点滅
			}



			// ノンオプション開始と終了
			if( m_s32StartNonOptFrame < 120 )
			{
				// On the first intro frame each block of START0 is moved by a random offset on
				// each axis.
				if( 0 == m_s32StartNonOptFrame )	// 最初は散らす
				{
					foreach( clsSetBlock cS in m_cBlocks[ (int)enmMotionNo.MN___NON_OPT_START0 ].sSetBlockList )
					{
						cS.m_sPos.X += cyviLix.clskMath.frandPM( 200 );
						cS.m_sPos.Y += cyviLix.clskMath.frandPM( 200 );
						cS.m_sPos.Z += cyviLix.clskMath.frandPM( 200 );
					}
				}
				else
				{
					if( false == clsGameMgr.RS().isPause() ) // ポーズ時は更新掛けるとガクガクする
					{
						int  s32Cnt=0;
						foreach( clsSetBlock cS in m_cBlocks[ (int)enmMotionNo.MN___NON_OPT_START0 ].sSetBlockList )
						{
							// Later frames move each START0 block 6% of the way toward the START1
							// block of the same index.
							cyviLix.clskMath.LinearIpoVec( ref cS.m_sPos, ref cS.m_sPos, ref m_cBlocks[ (int)enmMotionNo.MN___NON_OPT_START1 ].sSetBlockList[ s32Cnt++ ].m_sPos, .06f );
						}
					}
				}
				// The changed block positions are pushed to the vertex buffer before drawing.
				m_cBlocks[ (int)enmMotionNo.MN___NON_OPT_START0 ].updateVb();

				Matrix sMat = m_sMatrix_rot * Matrix.CreateTranslation( m_sPos ); // 回転と位置行列
				m_cBlocks[ (int)enmMotionNo.MN___NON_OPT_START0 ].render( ref sMat );

				// The counter advances only when not paused, so pausing holds the intro.
				if( false == clsGameMgr.RS().isPause() ) m_s32StartNonOptFrame ++; // update に入れないのはポーズの為
			}
			else
			{
				Matrix sMat = m_sMatrix_rot * Matrix.CreateTranslation( m_sPos ); // 回転と位置行列
				cBlocks.render( ref sMat );
			}
		}






		/// <summary>
		/// Property member
		/// </summary>
		public clsBlocks cBlocks  { get { return m_cBlocks[ (int)m_eMotionNo ]; } }

		/// <summary>
		/// Returns the model for any motion, not only the current one.
		/// </summary>
		public clsBlocks getBlocks( clsPlayer.enmMotionNo eMotionNo ) { return m_cBlocks[ (int)eMotionNo ]; }


		/// <summary>
		/// Asserts that a player has been constructed before returning it.
		/// </summary>
		public static  clsPlayer   RS()
				{   cyviLix.clskMisc.SUPER_ASSERT( null != tSingletonInstance, 302465861u, "... not exsit Singleton" );   return tSingletonInstance;   }
		private static  clsPlayer  tSingletonInstance = null;



        /// <summary>
        /// 累積得点
        /// </summary>
        public  int  s32Score
        {
            get { return m_s32Score; }

            set
            {
				// Every change shows a popup of the difference at the player, white for a gain and
				// red for a loss.
				int  s32Delta = value - m_s32Score;

				Color  sCol = Color.White;
				Vector3  sPos = new Vector3(m_sPos.X - DRAW_W_h, m_sPos.Y + POMP_OFFSET_Y, 0);
				if( s32Delta < 0 ) sCol = Color.Red;
				m_rcParticleMgr.add( clsParticleCore_polygon.enmType.TP___2D_SCORE, ref sPos, ref sCol, s32Delta );


				m_s32Score = value;
			}
        }



        /// <summary>
        /// コイン
        /// </summary>
        public  int  s32Coins
        {
            get { return m_s32Coins; }

            set
            {
				m_s32Coins = value;

				// Reaching 1000 coins takes 1000 off and adds a life. Example: 995 set to 1005
				// leaves 5 coins and one extra life. Only one life is added per set.
				if( true == ( m_os32Param_1upCoins <= m_s32Coins ) )
				{
					m_s32Coins -= m_os32Param_1upCoins;

					m_s32Men ++;

					// 演出
					Color  sCol = new Color( 0xff, 0x2d, 0x00 );
					Vector3  sPos = new Vector3( m_sPos.X - DRAW_W_h, m_sPos.Y + POMP_OFFSET_Y - 6, 0 );
					m_rcParticleMgr.add( clsParticleCore_polygon.enmType.TP___2D_SCORE, ref sPos, ref sCol, "１ｕｐ" );
		            clsHud.RS().s32RenderBlackBeltFrame = 240;
					m_rcSoundMgr.play( "se_1up_0" );
				}
				else m_rcSoundMgr.play( "se_getCoin_0" );
			}
        }
        /// <summary>
        /// Sets coins with no sound and no 1up check.
        /// </summary>
        public  int  s32Coins_nonSe
        {
            set { m_s32Coins = value; }
        }



        /// <summary>
        /// 体力
        /// </summary>
        public  float  f32Hp
        {
            get { return m_f32Hp ; }
            // The value is stored as given, without clamping.
            set { m_f32Hp = value; }
        }



        /// <summary>
        /// 鍵
        /// </summary>
        public  int  s32Keys
        {
            get { return m_s32Keys; }
            set { m_s32Keys = value; }
        }



        /// <summary>
        /// 符
        /// </summary>
        public  int  s32Tags
        {
            get { return m_s32Tags; }
            set { m_s32Tags = value; }
        }



        /// <summary>
        /// 残機
        /// </summary>
        public  int  s32Men
        {
            get { return m_s32Men; }
            set { m_s32Men = value; }
        }



		/// <summary>
		/// チェックポイント位置
		/// </summary>
		/// <returns></returns>
		public Vector3 sPos_checkPoint_0
		{
			get { return m_sPos_checkPoint_0; }
			set { m_sPos_checkPoint_0 = value; }
		}



        /// <summary>
        /// レインボー
        /// </summary>
        public  float  f32RainbowSec
        {
			get { return m_f32RainbowSec; }
        }
	}
}
