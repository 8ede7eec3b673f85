/*
 * Draws the in-game HUD each frame as a singleton task. The layers are a full-screen corner
 * overlay, a pulsing marker over the player when health is below maximum, score, coin and time
 * text, a pair of sliding black bars carrying lives, tags and keys, and an optional spinning 3D
 * button model. The constructor registers itself as the singleton, caches the player, 2D renderer,
 * game manager and peripheral singletons, and loads textures and the block model. render is the
 * per-frame entry: it updates bar timing from pad input, then draws in a fixed order, and the bar
 * text appears only while the bars are visible.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using cyviLix;

namespace aVoxelAct
{
public class clsHud : clskLikeTask
{
	//***********
	//
	//メンバ
	//
	//***********
	private enum	enmTex
	{
		TX___FOUR_CORNERS	= 0,
		TX___DEATH_MARK,
		TX___BLACK_BELT,
		TX___MAX	,
	}
	/// <summary>
	/// Top-left anchor of the HUD text in screen pixels, from which the other text positions are
	/// offset.
	/// </summary>
	private const int					m_s32OffX					= 160;
	private const int					m_s32OffY					= 75;
	private static clsHud				t_cSingletonInstance;
	private clskRender2d				m_rcRender2d				= null;
	/// <summary>
	/// Resting alpha of the corner overlay at full health. The alpha climbs toward 255 while hurt
	/// and sinks back to this value.
	/// </summary>
	private const byte					m_ou8FourCornersAlpha_def	= 140;
	private byte						m_u8FourCornersAlpha		= m_ou8FourCornersAlpha_def;
	private	clsPlayer					m_rcPlayer					= null;
	private clsGameMgr					m_rcGameMgr					= null;
	private clskPeripheral				m_rcPeripheral				= null;
	/// <summary>
	/// Indexed by enmTex, with TX___MAX giving the array length.
	/// </summary>
	private Texture2D[]					m_cTextures					= new Texture2D[(int)enmTex.TX___MAX];
	private Effect						m_rcEffect;
	/// <summary>
	/// Single-element array that holds the button model, loaded as clsBlocks content.
	/// </summary>
	private clsBlocks[]					m_cBlocks					= new clsBlocks[1];
	private int							m_s32DrawX;
	private int							m_s32DrawY;
	/// <summary>
	/// Number of frames the black bars stay open, counted down in renderBlackBelt. It starts at
	/// 240, so the bars show when the HUD first appears.
	/// </summary>
	private int							m_s32RenderBlackBeltFrame	= 240;
	/// <summary>
	/// Current visible bar height in pixels, ranging from 0 (hidden) to 225 (fully open) in steps
	/// of 3.
	/// </summary>
	private int							m_s32BlaBelt_renderY;
	private	bool						m_bRenderButton				= false;
	//***********
	//
	//アクセサ
	//
	//***********
	public bool				bRenderButton
	{
		get{return m_bRenderButton;}
		set{m_bRenderButton = value;}
	}
	public int				s32RenderBlackBeltFrame
	{
		get{return m_s32RenderBlackBeltFrame;}
		set{m_s32RenderBlackBeltFrame = value;}
	}

	//***********
	//
	//メソッド
	//
	//***********
	
	public clsHud()
	{
		// Registers this instance first, so RS() can return it.
		t_cSingletonInstance		= this;

		m_s32DrawX					= m_s32OffX;
		m_s32DrawY					= m_s32OffY;
		m_rcPlayer					= clsPlayer.RS();
		m_rcRender2d				= clskRender2d.RS();
		m_rcGameMgr					= clsGameMgr.RS();
		m_rcPeripheral				= clskPeripheral.RS();
		m_rcEffect					= m_rcSys.cEffect;

		loadContent();

		return;
	}

	private void			loadContent()
	{
		//読み込み
		m_cTextures[(int)enmTex.TX___FOUR_CORNERS]			= clsGame1.RS().Content.Load<Texture2D>("Texture\\fourCorners");
		m_cTextures[(int)enmTex.TX___DEATH_MARK]			= clsGame1.RS().Content.Load<Texture2D>("Texture\\deathMark");
		m_cTextures[(int)enmTex.TX___BLACK_BELT]			= clsGame1.RS().Content.Load<Texture2D>("Texture\\blackBelt");
		
		m_cBlocks[0]										= clsGame1.RS().Content.Load<clsBlocks>(clsGame1.g_cOpt+"ui_A");

		return;
	}

	private void			renderFourCorners()
	{
		// At full health the alpha drops by 1 per frame but is clamped at the default. For
		// example, it falls from 200 toward 140, and a step to 139 is pushed back to 140. Below
		// full health the alpha rises by 1 per frame until it reaches 255.
		if(clsPlayer.m_of32Param_MaxHp <= m_rcPlayer.f32Hp)
		{
			if((--m_u8FourCornersAlpha) < m_ou8FourCornersAlpha_def)	m_u8FourCornersAlpha = m_ou8FourCornersAlpha_def;
		}
		else
		{
			if(m_u8FourCornersAlpha < 255)	m_u8FourCornersAlpha++;
		}

		//Effectセット
		m_rcEffect.CurrentTechnique		= m_rcEffect.Techniques["technique_Indirect"];
		m_rcEffect.Parameters["gTexture0"].SetValue(m_cTextures[(int)enmTex.TX___FOUR_CORNERS]);
		m_rcEffect.Parameters["gTexture1"].SetValue(clsGame1.RS().cTextures[(int)clsGame1.enmAlwaysTex.TX___INDIRECT00]);
		m_rcEffect.Parameters["g_mWorldViewProjection"].SetValue(clsCamera.RS().sOrthoMtx);
		m_rcEffect.Parameters["g_fIndirectForce"].SetValue(0.1f);

		// Scales the second texture by 1.35 and scrolls it along X by 0.002 per game-count tick,
		// so the indirect distortion drifts over time.
		m_rcEffect.Parameters["g_mTex1Mtx"].SetValue(Matrix.CreateScale(1.35f) *
														Matrix.CreateTranslation(m_rcSys.f32GameCnt * 0.002f, m_rcSys.f32GameCnt * 0f, 0));

		//構築
		int					s32X					= 0;
		int					s32Y					= 0;
		// Each quad covers half the screen width. The left quad maps u from 0 to 0.5, and the
		// right quad maps u from 0.5 back to 0, so the right half shows the same texture half
		// mirrored.
		int					s32W					= clskSys.s32Width_h;
		int					s32H					= clskSys.s32Height;
		Color				sC						= new Color(255, 255, 255, (int)m_u8FourCornersAlpha);
		VertexPositionColorTexture[]	aPCT;
	
		//左
		aPCT					= new VertexPositionColorTexture[4]
		{
			new VertexPositionColorTexture(new Vector3(s32X+0, s32Y+0, -0.1f), sC, new Vector2(0, 0)),
			new VertexPositionColorTexture(new Vector3(s32X+s32W, s32Y+0, -0.1f), sC, new Vector2(0.5f, 0)),
			new VertexPositionColorTexture(new Vector3(s32X+0, s32Y+s32H, -0.1f), sC, new Vector2(0, 1)),
			new VertexPositionColorTexture(new Vector3(s32X+s32W, s32Y+s32H, -0.1f), sC, new Vector2(0.5f, 1f)),
		};
		m_rcRender2d.data(PrimitiveType.TriangleStrip, aPCT, 2, m_rcEffect);
	
		//右
		aPCT					= new VertexPositionColorTexture[4]
		{
			new VertexPositionColorTexture(new Vector3(s32X+s32W+0, s32Y+0, -0.1f), sC, new Vector2(0.5f, 0)),
			new VertexPositionColorTexture(new Vector3(s32X+s32W+s32W, s32Y+0, -0.1f), sC, new Vector2(0f, 0)),
			new VertexPositionColorTexture(new Vector3(s32X+s32W+0, s32Y+s32H, -0.1f), sC, new Vector2(0.5f, 1)),
			new VertexPositionColorTexture(new Vector3(s32X+s32W+s32W, s32Y+s32H, -0.1f), sC, new Vector2(0, 1f)),
		};
		m_rcRender2d.data(PrimitiveType.TriangleStrip, aPCT, 2, m_rcEffect);
	
		return;
	}

	private void			renderDeathMark()
	{
		// Draws nothing at full health or when the player is dead.
		if(clsPlayer.m_of32Param_MaxHp <= m_rcPlayer.f32Hp || m_rcPlayer.isDead())	return;

		//Color
		float				f32A			= (1f - m_rcPlayer.f32Hp * clsPlayer.m_of32Param_MaxHp_per);

		//S2
		Vector2				sPos			= Vector2.Zero;
		Vector3				sPlayerPos		= m_rcPlayer.sPos;
		// Projects the player's world position to screen coordinates, which become the marker's
		// centre.
		clskMisc.get3d2Screen2d(ref sPlayerPos, ref sPos);
		float				f32S			= (float)System.Math.Sin(m_rcSys.f32GameCnt * 0.1f) * 0.075f + 1;
		
		// The scale swings between 0.925 and 1.075. One setVibLR pattern fires near the peak (at
		// 1.07 or above) and another near the trough (at 0.93 or below), and neither fires while
		// paused.
		if(1.07f <= f32S)
		{
			if(!clsGameMgr.RS().isPause())	m_rcPeripheral.setVibLR(0, 0.0f, 1, 0.4f);
		}
		else if(f32S <= 0.93f)
		{
			if(!clsGameMgr.RS().isPause())	m_rcPeripheral.setVibLR(1, 0.7f, 0, 0.0f);
		}

		Matrix				s_M				= Matrix.CreateScale(f32S) * Matrix.CreateTranslation(new Vector3(sPos.X, sPos.Y, 0));
		// The -128 offset on the 256×256 quad centres it on the origin, so the scale and
		// translation keep it centred on the player.
		m_rcRender2d.dataAll(-128, -128, 256, 256, new Color(255f, 255, 255, f32A), m_cTextures[(int)enmTex.TX___DEATH_MARK], ref s_M);

		return;
	}

	private bool			renderBlackBelt()
	{
		// While the countdown is positive, the bars slide in 3 px per frame up to 225; once it
		// reaches 0, they slide out. A false return means the bars are fully hidden, and render
		// then skips the bar text.
		if(0 < m_s32RenderBlackBeltFrame)
		{
			m_s32RenderBlackBeltFrame--;
			if(m_s32BlaBelt_renderY < 225)	m_s32BlaBelt_renderY += 3;
		}
		else
		{
			if(0 < m_s32BlaBelt_renderY)	m_s32BlaBelt_renderY -= 3;
		}

		if(m_s32BlaBelt_renderY <= 0)	return false;
		
		// The top bar is drawn flipped, with its bottom edge at renderY - 3. The bottom bar's top
		// edge sits at height - renderY + 3.
		m_rcRender2d.dataAll_ry(0,								m_s32BlaBelt_renderY-225-3,					clskSys.s32Width,	225,	Color.White, m_cTextures[(int)enmTex.TX___BLACK_BELT]);
		m_rcRender2d.dataAll(0,									clskSys.s32Height-m_s32BlaBelt_renderY+3,	clskSys.s32Width,	225,	Color.White, m_cTextures[(int)enmTex.TX___BLACK_BELT]);

		return true;
	}

	public void			render()
	{
		// After more than 180 idle frames, the countdown is reset to 1 on every frame, so
		// renderBlackBelt keeps the bars sliding in or held open while no input arrives.
		if(180 < m_rcPeripheral.cPadM.u32UnInputFrame)		m_s32RenderBlackBeltFrame	= 1;
		// Pressing any of the listed pad buttons opens the bars for 180 frames.
		if(clskMisc.checkBit_b(m_rcPeripheral.cPadM.u32Beta, clskPad.P_L1 | clskPad.P_R1 | clskPad.P_SL | clskPad.P_L3 | clskPad.P_R3 | clskPad.P_UP | clskPad.P_DOWN | clskPad.P_RIGHT | clskPad.P_LEFT))		m_s32RenderBlackBeltFrame	= 180;

		// The button model is drawn before the culling and depth states below are changed.
		if(m_bRenderButton)		renderButton();

		// The 2D overlays are drawn with culling and depth testing turned off.
		m_rcGraphicsDevice.RasterizerState		= RasterizerState.CullNone;
		m_rcGraphicsDevice.DepthStencilState	= DepthStencilState.None;

		renderFourCorners();
		renderDeathMark();
	
		clskMisc.GPC(Color.White);
		//2d的レンダリング
		{
			string[]	cScore				= new string[2]{"スコア"	, "score"	};
			string[]	cCoin				= new string[2]{"コイン"	, "coin"	};
			string[]	cTime				= new string[2]{"タイム"	, "time"	};

			clskMisc.GP2(m_s32DrawX, m_s32DrawY, cScore[m_rcSys.s32Language]	+ ":{0}", m_rcPlayer.s32Score);
			clskMisc.GP2(m_s32DrawX + 290, m_s32DrawY, cCoin[m_rcSys.s32Language]	+ ":{0}", m_rcPlayer.s32Coins);
			clskMisc.GP2(m_s32DrawX + 560, m_s32DrawY, cTime[m_rcSys.s32Language]	+ ":{0:d2}:{1:d2}:{2:d2}", m_rcGameMgr.s32GameHour, m_rcGameMgr.s32GameMinute, (int)m_rcGameMgr.f32GameSec);
		}
		if(!renderBlackBelt())		return;
		{
			// The text moves with the bars. At full open (225) it sits at y 102, inside the top
			// bar, which spans -3 to 222.
			int			s32Y				= m_s32BlaBelt_renderY - 123;

			string[]	cLife				= new string[2]{"ザンキ"	, "men"		};
			string[]	cTags				= new string[2]{"タグ"		, "tags"};
			string[]	cKeys				= new string[2]{"カギ"		, "keys"	};

			clskMisc.GP2(m_s32DrawX +170, s32Y, cLife[m_rcSys.s32Language]			+ ":{0}", m_rcPlayer.s32Men);
			clskMisc.GP2(m_s32DrawX + 430, s32Y, cTags[m_rcSys.s32Language]	+ ":{0}", m_rcPlayer.s32Tags);
			clskMisc.GP2(m_s32DrawX + 830, s32Y, cKeys[m_rcSys.s32Language]		+ ":{0}", m_rcPlayer.s32Keys);
		
		}

		return;
	}

	public void			renderButton()
	{
		clsBlocks		cBlocks		= m_cBlocks[0];
		cBlocks.setVb();

		Vector3			sPos		= new Vector3(100, 600, -50);
		// The negative scale mirrors the model, and its size pulses between 5 and 9 with the game
		// count. The model is then tilted and placed at (100, 600, -50) for orthographic drawing.
		Matrix			sMtx		= Matrix.CreateScale(-(float)(System.Math.Sin(m_rcSys.f32GameCnt * 0.35f) * 2 + 7)) *
										Matrix.CreateRotationY(clskMath.Deg2Rad(200))*
										Matrix.CreateRotationX(clskMath.Deg2Rad(-20))*
										Matrix.CreateTranslation(sPos);
		cBlocks.renderOrtho(ref sMtx);

		return;
	}

	public static clsHud		RS()
	{
		// Asserts that the constructor has already run.
		clskMisc.SUPER_ASSERT(
			t_cSingletonInstance != null,
			0x20012345,"not exsit Singleton");
		
		return t_cSingletonInstance;
	}
}

}
