/*
 * Runs the in-game pause menu and the confirmation dialog as one drawable task, and draws the
 * skill list and help screens behind the same panel texture. Each constructor fills m_eMenuList,
 * and both then call uni_con to load the two player block models and note whether the system guide
 * is open. Update moves a cursor over the list, toggles language and camera options in place, and
 * stores the chosen item in m_eSelected. The code that owns the task reads that item through
 * eSelected. The m_bSkill and m_bHelp flags switch both Update and Draw to the sub-screen until B
 * is pressed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using cyviLix;

namespace aVoxelAct
{
	public class clsPause : clskLikeTask_DrawableGameComponent
	{
		/// <summary>
		/// Menu item ids; the values from CS___RESUME up double as the order in which Draw can lay
		/// out captions, but the cursor itself holds a list index, not an item.
		/// </summary>
		public enum enmCursor
		{
			CS___NONE			= -1,

			CS___RESUME,
			CS___RESTART_DEBUG,
			CS___SKILL,
			CS___HELP,
			CS___LANGUAGE,
			CS___CAMERA,
			CS___CHECK_POINT,
			CS___OPTIMIZE_COLOR,
			CS___EXIT,
			CS___FINISH,

			CS___SAVE,
			CS___LOAD,
			CS___ADD_LOAD,

			CS___OK,
			CS___NO,

			CS___MAX
		}

		/// <summary>
		/// Pause menu for the game sequence; the camera entry is left out while bTpsMode is set.
		/// </summary>
		public clsPause() : base( (int)clsGame1.enmPri_Task.UI0, (int)clsGame1.enmPri_Render.UI0 )
		{
			string[] sMessages = { "ポーズ", "pause" };
			// s32Language indexes two-element string arrays throughout this class, so it must stay
			// 0 or 1.
			m_sMessage = sMessages[ m_rcSys.s32Language ];

			clsSeqMgr.enmSeq eSeq = clsSeqMgr.RS().eSeq;
			if( eSeq == clsSeqMgr.enmSeq.EQ___GAME ){
				m_eMenuList.Add( enmCursor.CS___RESUME );
				m_eMenuList.Add( enmCursor.CS___CHECK_POINT );
				m_eMenuList.Add( enmCursor.CS___SKILL );
				m_eMenuList.Add( enmCursor.CS___HELP );
				m_eMenuList.Add( enmCursor.CS___LANGUAGE );
				if( ! clsSeqMgr.RS().bTpsMode ){
				m_eMenuList.Add( enmCursor.CS___CAMERA );
				}
				m_eMenuList.Add( enmCursor.CS___EXIT );
				m_eMenuList.Add( enmCursor.CS___FINISH );

				//	やっぱおなじにしたわ
				clsSoundMgr.RS().pause_bgm();
			}else{
				clskMisc.SUPER_ASSERT( false, 1346458963u, "seq err");
			}

			uni_con();
		}
		/// <summary>
		/// Two-item confirmation dialog with caller text; NO is added first so the default cursor
		/// (index 0) starts on NO.
		/// </summary>
		public clsPause( string s ) : base( (int)clsGame1.enmPri_Task.UI0, (int)clsGame1.enmPri_Render.UI0 )
		{
			m_sMessage = s;

			m_eMenuList.Add( enmCursor.CS___NO );
			m_eMenuList.Add( enmCursor.CS___OK );

			uni_con();
		}
		/// <summary>
		/// Shared tail of both constructors, which caches the game and input singletons used by
		/// Update and Draw.
		/// </summary>
		private void uni_con()
		{
			m_rcGame1 = clsGame1.RS();
			m_rcPeripheral = clskPeripheral.RS();

			clsSoundMgr.RS().play( "se_adv_pause_0" );

			// Index 0 and 1 of this array are picked by s32TonTon in Draw, so that value must also
			// be 0 or 1.
			m_acBlock_player[ 0 ] = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cOpt+"a_player_melee0" );
			m_acBlock_player[ 1 ] = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cOpt+"a_player_walk0" );

			// Remembered so that Update can treat the guide closing as a resume request.
			if( Microsoft.Xna.Framework.GamerServices.Guide.IsVisible ){
				m_bGuideOpened = true;
			}
		}
		/// <summary>
		/// Runs once per frame; while m_bStop is set, input and drawing both halt but the black
		/// belt frame request is still made.
		/// </summary>
		public sealed override void Update( GameTime cGameTimeI )
		{
			if( clsSeqMgr.RS().isGame() ){
				clsHud.RS().s32RenderBlackBeltFrame = 1;
			}

			//プレイヤの持ってるスキルのアニメだけ止めたいので
			if( m_bStop ) return;
			if( m_bSkill || m_bHelp ){ updateSkillHint(); return; }

			m_rcPeripheral.setVibLR( 0, 0.0f );
			if( m_rcPeripheral.cPadM.trig( clskPad.P_UP | clskPad.P_A1_UP ) ){
				m_eCursor --;
				clsSoundMgr.RS().play( "se_adv_cursor_0" );
			}else
			if( m_rcPeripheral.cPadM.trig( clskPad.P_DOWN | clskPad.P_A1_DOWN ) ){
				m_eCursor ++;
				clsSoundMgr.RS().play( "se_adv_cursor_0" );
			}
			// The range passed is 0 to Count-1 because m_eCursor is used as an index into
			// m_eMenuList, e.g. 8 game items give 0..7, and the dialog gives 0..1.
			clskMisc.limitLoop( ref m_eCursor, enmCursor.CS___RESUME, (enmCursor)(m_eMenuList.Count-1) );
			enmCursor eItem = m_eMenuList[ (int)m_eCursor ];

			//ゲン
			if( eItem == enmCursor.CS___LANGUAGE ){
				if( m_rcPeripheral.cPadM.rep( clskPad.P_A ) ){
					// XOR with 1 flips between the two string slots, 0 and 1, and takes effect on
					// the next Draw.
					m_rcSys.s32Language ^= 1;
					clsSoundMgr.RS().play( "se_adv_cursor_0" );	//けたおと
				}
			}
			//カメラさわる
			if( ( eItem == enmCursor.CS___CAMERA ) && cyviLix.clskPeripheral.RS().cPadM.rep( clskPad.P_A ) ){
				// Toggles between the normal and classic camera and reapplies the game camera mode
				// at once so the change is visible behind the menu.
				clsSeqMgr.RS().bOptionCameraMode ^= true;
				//いんごむ
				clsCamera.RS().setGameMode();
				clsSoundMgr.RS().play( "se_adv_cursor_0" );	//けたおと
			}

			// Start, or the guide having closed after being open at construction, both resolve to
			// a resume choice.
			if( m_rcPeripheral.cPadM.trig( clskPad.P_ST ) || ( m_bGuideOpened && ! Guide.IsVisible ) ){
				m_eSelected = enmCursor.CS___RESUME;
				clsSoundMgr.RS().play( "se_adv_no_0" );
			}

			// Skill and help also set m_eSelected to their own id; from the next frame Update
			// routes input to updateSkillHint instead.
			if( m_rcPeripheral.cPadM.trig( clskPad.P_A ) ){
				if( eItem == enmCursor.CS___SKILL ){
					m_bSkill = true;
				}else if( eItem == enmCursor.CS___HELP ){
					m_bHelp = true;
					m_cHelpRender = new clsHelpRender( 8, 8 );
				}

				m_eSelected = m_eMenuList[ (int)m_eCursor ];
				clsSoundMgr.RS().play( "se_adv_ok_0" );
			}


			base.Update( cGameTimeI );
		}
		/// <summary>
		/// B leaves the skill or help screen by reporting a resume, and removes the help renderer
		/// if one was created.
		/// </summary>
		private void updateSkillHint()
		{
			if( m_rcPeripheral.cPadM.trig( clskPad.P_B ) ){
				m_eSelected = enmCursor.CS___RESUME;
				clsSoundMgr.RS().play( "se_adv_no_0" );

				if( m_cHelpRender != null ){
				m_cHelpRender.remove();
				m_cHelpRender = null;
				}
			}
		}
		public sealed override void Draw( GameTime cGameTimeI )
		{
			if( m_bStop ) return;
			if( m_bSkill ){ renderSkill(); return; }
			if( m_bHelp ){ renderHelp(); return; }

			// Positions are in text cells: with 8 items the header is at row 12, items at rows 15
			// to 36 in steps of 3, and the footer at row 12+(8+1)*3 = 39.
			int x = 30, y = 12;

			// Panel size grows with the item count so the footer row stays inside it.
			clskRender2d.RS().dataAll(	x*clskMisc.t_s32FontWidht_Gp-90, y*clskMisc.t_s32FontHeight_Gp-50, 
										520, 50+(m_eMenuList.Count+2)*clskMisc.t_s32FontHeight_Gp*3,
										Color.White, m_rcGame1.cTextures[ (int)clsGame1.enmAlwaysTex.TX___PAUSE ] );

			//めっせ
			clskMisc.GPC( (byte)clskMath.rand(256), (byte)clskMath.rand(256), (byte)clskMath.rand(256) );
			clskMisc.GP( x, y, "----- {0} -----", m_sMessage );
			clskMisc.GP( x, y+(m_eMenuList.Count+1)*3, "----- {0} -----", m_sMessage );
			clskMisc.GPC( Color.White );

			x += 4;
			y += 3;

			foreach( enmCursor e in m_eMenuList ){
				switch( e ){
					case enmCursor.CS___RESUME:
					{
						string[] s = { "ゲームニモドル", "resume" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;
					case enmCursor.CS___SKILL:
					{
						string[] s = { "スキルカクニン", "skill" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;
					case enmCursor.CS___HELP:
					{
						string[] s = { "ヘルプ", "help" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;
					case enmCursor.CS___LANGUAGE:
					{
						string[] s = { "ゲンゴヘンコウ", "language" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;
					case enmCursor.CS___CAMERA:
					{
						string[] s = { "カメラヘンコウ", "camera" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
						if( ! clsSeqMgr.RS().bOptionCameraMode ){
							string[] s1 = { "ノーマル", "normal" };
							clskMisc.GP( x, y, "{0} : {1}", s[m_rcSys.s32Language], s1[m_rcSys.s32Language] );
						}else{
							string[] s1 = { "ナツカシノ", "classic" };
							clskMisc.GP( x, y, "{0} : {1}", s[m_rcSys.s32Language], s1[m_rcSys.s32Language] );
						}
					}break;
					case enmCursor.CS___CHECK_POINT:
					{
						string[] s = { "チェックポイント", "check point" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;
					case enmCursor.CS___OPTIMIZE_COLOR:
					{
						clskMisc.GP( x, y, "optimize (change color)");
					}break;
					case enmCursor.CS___EXIT:
					{
						string[] s = { "タイトルニモドル", "go to title" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;
					case enmCursor.CS___FINISH:
					{
						string[] s = { "ゲームヲヤメル", "finish game" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;

					case enmCursor.CS___SAVE:
					{
						clskMisc.GP( x, y, "save" );
					}break;
					case enmCursor.CS___LOAD:
					{
						clskMisc.GP( x, y, "load" );
					}break;
					case enmCursor.CS___ADD_LOAD:
					{
						clskMisc.GP( x, y, "add load" );
					}break;
					case enmCursor.CS___OK:
					{
						string[] s = { "オーケー", "ok" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;
					case enmCursor.CS___NO:
					{
						string[] s = { "ノー", "no" };
						clskMisc.GP( x, y, s[ m_rcSys.s32Language ] );
					}break;

					default:
						break;
				}

				y += 3;
			}

			// The player model is drawn as a cursor marker, flipped by a half turn around X and
			// moved down 48 pixels per cursor index.
			Matrix b_cMatrix =	Matrix.CreateScale( 1.5f ) *
								Matrix.CreateRotationX( clskMath.PI ) *
								Matrix.CreateTranslation( new Vector3( 520, 245+(int)m_eCursor * 48, -10 ) );
			m_acBlock_player[ m_rcSys.s32TonTon ].renderOrtho( ref b_cMatrix );

			base.Draw( cGameTimeI );
		}

		/// <summary>
		/// Draws one animated skill model; s32n is the slot in m_af32SkillAnim and also
		/// phase-shifts the sway so icons do not swing in step.
		/// </summary>
		private void renderSkillIcon( int s32x, int s32y, clsBlockInfo.enmBlockType eBlockType, int s32n )
		{
			m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;

			clsBlocks[] ar_block = null;
			foreach( var b in clsWorldEditorMgr.RS().ocBlockInfos ){
				if( b.m_oeBlockType == eBlockType ){
					ar_block = b.m_ocBlocks_anims;
					break;
				}
			}

			// Adding 0.1 per call holds each animation frame for about ten calls before the next
			// one.
			m_af32SkillAnim[s32n] += 0.1f;
			//早戻しFREEZA
			if( ar_block.Length <= (int)m_af32SkillAnim[s32n] )
				m_af32SkillAnim[s32n] = 0;

			clsBlocks cBlock = ar_block[(int)(m_af32SkillAnim[s32n])];

			cBlock.setVb();

			Vector3 t_s_cPos = new Vector3((float)s32x, (float)s32y, -100.0f);

			// Negative scale mirrors the model; the Y rotation swings ±0.5 rad around π, driven by
			// the game counter plus 4 per slot.
			Matrix t_cMatrix =
				Matrix.CreateScale( -6 ) *
				Matrix.CreateRotationY( clskMath.PI + (float)Math.Cos(((m_rcSys.s32GameCnt+(s32n<<2))*0.05f))*0.5f ) *
				Matrix.CreateTranslation( t_s_cPos );

			cBlock.renderOrtho( ref t_cMatrix );
		}
		private void renderSkill()
		{
			clskRender2d.RS().dataAll(	10, 80, 
										1270, 545,
										Color.White, m_rcGame1.cTextures[ (int)clsGame1.enmAlwaysTex.TX___PAUSE ] );

			clsPlayer cPlayer = clsPlayer.RS();

			clskMisc.GPS( 1.0f );
			// getSkill returns a bit set; zero means no skills, so only the gray notice is drawn.
			uint u32Skill = cPlayer.getSkill();
			if( u32Skill == 0 ){
				clskMisc.GPC( Color.Gray );
				string[] s = { "- スキルナシ -", "- none skill -" };
				clskMisc.GP( 30, 22, s[m_rcSys.s32Language] );
				return;
			}else{

				clskMisc.GPC( Color.White );

				uint u32SkillFlag = clsEntity.KL___MELEE;

				int x = 300, y = 240;
				int s32Cnt = 0;

				// Walks single bits from KL___MELEE upward; the switch only matches when that
				// skill bit is set in u32Skill.
				while( u32SkillFlag != clsEntity.KL___MAX ){
					switch( u32Skill & u32SkillFlag ){
						case clsEntity.KL___KABE:
						{
							renderSkillIcon( x, y, clsBlockInfo.enmBlockType.BT___MANUAL_KABE, s32Cnt );
							if( m_rcSys.eLanguage == clskSys.enmLanguage.LN___JAPANESE ){
								clskMisc.GP2( x-100, y+65, "ヨコ デ カベ クッツキ" );
							}else{
								clskMisc.GP2( x-80, y+65, "side:grab" );
								clskMisc.GP2( x-80, y+84, " the wall" );
							}
						}break;
						case clsEntity.KL___2JUMP:
						{
							renderSkillIcon( x, y, clsBlockInfo.enmBlockType.BT___MANUAL_2JUMP, s32Cnt );
							if( m_rcSys.eLanguage == clskSys.enmLanguage.LN___JAPANESE ){
								clskMisc.GP2( x-70, y+65, "2ダンジャンプ" );
							}else{
								clskMisc.GP2( x-90, y+65, "can 2 jump" );
								clskMisc.GP2( x-90, y+84, "  in jump" );
							}
						}break;
						case clsEntity.KL___MELEE:
						{
							renderSkillIcon( x, y, clsBlockInfo.enmBlockType.BT___MANUAL_MELEE, s32Cnt );
							if( m_rcSys.eLanguage == clskSys.enmLanguage.LN___JAPANESE ){
								clskMisc.GP2( x-130, y+65, "Bボタン デ ブロックハカイ" );
							}else{
								clskMisc.GP2( x-120, y+65, "B:destructible" );
								clskMisc.GP2( x-120, y+84, "    blocks" );
							}
						}break;
						case clsEntity.KL___HEART:
						{
							renderSkillIcon( x, y, clsBlockInfo.enmBlockType.BT___MANUAL_HEART, s32Cnt );
							if( m_rcSys.eLanguage == clskSys.enmLanguage.LN___JAPANESE ){
								clskMisc.GP2( x-110, y+65, "ヒットポイント 2バイ" );
							}else{
								clskMisc.GP2( x-90, y+65, "twice the" );
								clskMisc.GP2( x-90, y+84, "hit points" );
							}
						}break;
						case clsEntity.KL___JITANDA:
						{
							renderSkillIcon( x, y, clsBlockInfo.enmBlockType.BT___MANUAL_JITANDA, s32Cnt );
							if( m_rcSys.eLanguage == clskSys.enmLanguage.LN___JAPANESE ){
								clskMisc.GP2( x-110, y+65, "シタ + B デ" );
								clskMisc.GP2( x-110, y+84, " アシモトノ ブロックハカイ" );
							}else{
								clskMisc.GP2( x-140, y+65, "below and B:" );
								clskMisc.GP2( x-140, y+84, " destructible" );
								clskMisc.GP2( x-140, y+103, "  blocks at the foot" );
							}
						}break;
						case clsEntity.KL___B_DASH:
						{
							renderSkillIcon( x, y, clsBlockInfo.enmBlockType.BT___MANUAL_B_DASH, s32Cnt );
							if( m_rcSys.eLanguage == clskSys.enmLanguage.LN___JAPANESE ){
								clskMisc.GP2( x-80, y+65, "Xボタン デ ダッシュ" );
							}else{
								clskMisc.GP2( x-80, y+65, "X:on dash" );
							}
						}break;
						case clsEntity.KL___HOLD:
						{
							renderSkillIcon( x, y, clsBlockInfo.enmBlockType.BT___MANUAL_HOLD, s32Cnt );
							if( m_rcSys.eLanguage == clskSys.enmLanguage.LN___JAPANESE ){
								clskMisc.GP2( x-80, y+65, "Yボタン デ" );
								clskMisc.GP2( x-80, y+84, "  イロイロモテル" );
							}else{
								clskMisc.GP2( x-110, y+65, "Y:have" );
								clskMisc.GP2( x-110, y+84, " a variety" );
								clskMisc.GP2( x-110, y+103, "  of things" );
							}
						}break;
					}

					// Layout for owned skills: the first three land at x = 300, 600, 900, then the
					// row wraps to x = 210 and y + 220 and steps by 280, giving 210, 490, 770,
					// 1050.
					if( ( u32Skill & u32SkillFlag ) != 0 ){
						if( s32Cnt < 3 ){
							x += 300;
						}else{
							x += 280;
						}

						if( ( ++ s32Cnt ) == 3 ){
							x = 210;
							y += 220;
						}
					}

					u32SkillFlag <<= 1;
				}
			}
			clskMisc.GPI();
		}
		/// <summary>
		/// Help only draws the backing panel here; the clsHelpRender created in Update does its own
		/// drawing.
		/// </summary>
		private void renderHelp()
		{
			clskRender2d.RS().dataAll(	0, 0+70, 
										1280, 585,
										Color.White, m_rcGame1.cTextures[ (int)clsGame1.enmAlwaysTex.TX___PAUSE ] );
		}
		public enmCursor eSelected{ get{ return m_eSelected; } }
		public bool bStop{ set{ m_bStop=value; } get{ return m_bStop; } }
		public string sMessage{ set{ m_sMessage=value; } get{ return m_sMessage; } }
		
		/// <summary>
		/// Stays CS___NONE until a choice is made in Update.
		/// </summary>
		private enmCursor m_eSelected = enmCursor.CS___NONE;

		private List<enmCursor> m_eMenuList = new List<enmCursor>(8);
		private clsBlocks[] m_acBlock_player = new clsBlocks[2];
		private float[] m_af32SkillAnim = new float[7];

		private clsGame1 m_rcGame1;
		private clskPeripheral m_rcPeripheral;

		private clsHelpRender m_cHelpRender;

		private enmCursor m_eCursor;
		private string m_sMessage;

		private bool m_bSkill;
		private bool m_bHelp;
		private bool m_bStop;
		private bool m_bGuideOpened;
	};
}
