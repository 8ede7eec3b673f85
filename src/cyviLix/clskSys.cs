/*
 * Holds program-wide state in a singleton game component that adds itself to the game's component
 * list. The constructor reads the preferred back-buffer size, builds the safe-area rectangle from
 * it and chooses the language from the current culture. After that, init builds the shared
 * renderers around a sprite batch, and LoadContent loads the 3D effect. Each Update and Draw
 * stores its GameTime, turns the elapsed time into seconds and into frames at the target rate, and
 * bumps its counters; Update also polls the peripherals.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace cyviLix
{
	using gs32 = System.Int32;
	using gu32 = System.UInt32;
	using gf32 = System.Single;
	using gf64 = System.Double;
	/*+-------------------+
	 * プログラム全体を管理する
	 +-------------------+*/
	public class clskSys : Microsoft.Xna.Framework.DrawableGameComponent
	{
		/// <summary>
		/// Set by the constructor and read through RS, which asserts that it exists.
		/// </summary>
		private static clskSys tSingletonInstance = null;
		public clskSys(
			Microsoft.Xna.Framework.Game		cGameI
			, gf32							f32FrameRateI
		)
			: base(cGameI)
		{
		    tSingletonInstance = this;

			m_cGame = cGameI;
			m_cGame.Components.Add(this);
			m_f32FrameRate = f32FrameRateI;        // ターゲットframerate
			// Reciprocal kept for FrametoSec: a rate of 60 gives about 0.01667 seconds per frame.
			m_f32FrameRatep1 = 1.0f / m_f32FrameRate;

			m_cGraphics = (Microsoft.Xna.Framework.GraphicsDeviceManager)(m_cGame.Services.GetService(typeof(Microsoft.Xna.Framework.IGraphicsDeviceManager)));
			m_cStopwatch = new System.Diagnostics.Stopwatch();

			t_s32Width = m_cGraphics.PreferredBackBufferWidth;
			// Halves by shift, so an odd size rounds down: 1281 gives 640.
			t_s32Width_h = t_s32Width >> 1;
			t_s32Height = m_cGraphics.PreferredBackBufferHeight;
			t_s32Height_h = t_s32Height >> 1;
			// Runs the setter with the starting value 1.0, which makes the rectangle the whole
			// screen. It must follow the size assignments because the setter reads them.
			f32SafeArea = m_f32SafeAreaPer;

			var lang = System.Globalization.CultureInfo.CurrentCulture.Name;
			// Only the culture name ja-JP keeps the default Japanese; every other culture switches
			// to English.
			if(lang != "ja-JP"){
				m_eLanguage = enmLanguage.LN___ENGLISH;
			}
		}
		/// <summary>
		/// Indexed by enmLanguage, so its order must stay Japanese then English.
		/// </summary>
		public readonly string[] m_ostrLanguage = { "japanese" , "english" };

		private Microsoft.Xna.Framework.Rectangle	m_sSafeAreaRect ;
		private gf32	m_f32SafeAreaPer = 1.0f;

		public gf32	f32SafeArea{ 
			set{
				m_f32SafeAreaPer = value;
				// per is the margin on each side as a fraction of the screen. At a width of 1280
				// and a value of 0.9, per is 0.05, X is 64 and Width is 1280 - 128 = 1152. The
				// cast truncates, and the width is taken from the doubled X so both margins match.
				var per = (1.0f-m_f32SafeAreaPer)*0.5f;
				m_sSafeAreaRect.X = (gs32)(s32Width*per);
				m_sSafeAreaRect.Width = s32Width - (m_sSafeAreaRect.X<<1);
				m_sSafeAreaRect.Y = (gs32)(s32Height*per);
				m_sSafeAreaRect.Height = s32Height - (m_sSafeAreaRect.Y<<1);
			}
			get{
				return m_f32SafeAreaPer;
			}
		}
		/// <summary>
		/// Bounds a point by the safe rectangle on each axis: first against X or Y, then against
		/// Right or Bottom, which is the position plus the size. The Vector2 overload does the same
		/// on floats.
		/// </summary>
		public void checkSafeArea(ref gs32 rs32xI, ref gs32 rs32yI)
		{
			clskMisc.max(ref rs32xI, m_sSafeAreaRect.X);
			clskMisc.min(ref rs32xI, m_sSafeAreaRect.Right);
			clskMisc.max(ref rs32yI, m_sSafeAreaRect.Y);
			clskMisc.min(ref rs32yI, m_sSafeAreaRect.Bottom);
		}
		public void checkSafeArea(ref Vector2 rsVec2dI)
		{
			clskMisc.max(ref rsVec2dI.X, m_sSafeAreaRect.X);
			clskMisc.min(ref rsVec2dI.X, m_sSafeAreaRect.Right);
			clskMisc.max(ref rsVec2dI.Y, m_sSafeAreaRect.Y);
			clskMisc.min(ref rsVec2dI.Y, m_sSafeAreaRect.Bottom);
		}

		public Microsoft.Xna.Framework.Rectangle	sSafeArea{ get{ return m_sSafeAreaRect; } }
		public gs32	s32SafeAreaX0{ get{ return m_sSafeAreaRect.X; } }
		public gs32	s32SafeAreaX1{ get{ return m_sSafeAreaRect.Right; } }
		public gs32	s32SafeAreaWidth{ get{ return m_sSafeAreaRect.Width; } }
		public gs32	s32SafeAreaY0{ get{ return m_sSafeAreaRect.Y; } }
		public gs32	s32SafeAreaY1{ get{ return m_sSafeAreaRect.Bottom; } }
		public gs32	s32SafeAreaHeight{ get{ return m_sSafeAreaRect.Height; } }

		/// <summary>
		/// Static copies of the size read at construction; nothing here updates them if the back
		/// buffer changes later.
		/// </summary>
		public static gs32 s32Width{ get{ return t_s32Width; } }
		public static gs32 s32Height{ get{ return t_s32Height; } }
		public static gs32 s32Width_h{ get{ return t_s32Width_h; } }
		public static gs32 s32Height_h{ get{ return t_s32Height_h; } }

		public Microsoft.Xna.Framework.Game	cGame{ get{ return m_cGame; } }

		private Microsoft.Xna.Framework.Game	m_cGame;
		private static gs32	t_s32Width;
		private static gs32	t_s32Height;
		private static gs32	t_s32Width_h;
		private static gs32	t_s32Height_h;

		public Microsoft.Xna.Framework.GameTime cGameTime_update{ get{ return m_cGameTime_update; }	}
		public Microsoft.Xna.Framework.GameTime cGameTime_draw{ get{ return m_cGameTime_draw; }	}
		private Microsoft.Xna.Framework.GameTime m_cGameTime_update;
		private Microsoft.Xna.Framework.GameTime m_cGameTime_draw;

		public gs32 s32GameCnt{ get{ return m_s32GameCnt; } }
		/// <summary>
		/// Tests bits 3 and 5 of the update counter through mask 0x28. It is false for counts 0 to
		/// 7 and 16 to 23, true for 8 to 15 and 24 to 63, and the pattern repeats every 64 updates.
		/// </summary>
		public bool bTonTon{ get{ return ((m_s32GameCnt&0x28) != 0);} }
		public gs32 s32TonTon{ get{ return bTonTon ? 1 : 0;} }

		private gs32 m_s32GameCnt;		// ゲームカウンタ
		private gs32 m_s32DrawCnt;		// 描画カウンタ

		public gf32 f32GameCnt{ get{ return m_f32GameCnt; } }
		public gs32 s32DrawCnt{ get{ return m_s32DrawCnt; } }
		public gf32 f32DrawCnt{ get{ return m_f32DrawCnt; } }

		private gf32 m_f32GameCnt;		// ゲームカウンタ
		private gf32 m_f32DrawCnt;		// 描画カウンタ

		public gf32 f32Elapsed1_update	// 前回の処理から何フレーム経過を持ってるか。 process = 時間×Elapsed が本来のやり方。
		{	get{ return m_f32Elapsed1_update; }	}
		public gf32 f32Elapsed1_draw	// 前回の処理から何フレーム経過を持ってるか。 process = 時間×Elapsed が本来のやり方。
		{	get{ return m_f32Elapsed1_draw; }	}

		public gf32 f32ElapsedSec_update { get { return m_f32ElapsedSec_update; } }
		public gf32 f32ElapsedSec_draw { get { return m_f32ElapsedSec_draw; } }

		public gf32 f32ElapsedTotalSec_update { get { return m_f32ElapsedTotalSec_update; } }
		public gf32 f32ElapsedTotalSec_draw { get { return m_f32ElapsedTotalSec_draw; } }

		private gf32	m_f32Elapsed1_update;	
		private gf32	m_f32Elapsed1_draw;	

		private gf32	m_f32ElapsedSec_update;	// 本来経過しているはずの時間
		private gf32	m_f32ElapsedSec_draw;	// 本来経過しているはずの時間
		private gf32	m_f32ElapsedTotalSec_update;	// 起動してから本来経過しているはずの時間
		private gf32	m_f32ElapsedTotalSec_draw;	// 起動してから本来経過しているはずの時間
		/// <summary>
		/// Turns a frame count at the target rate into seconds: 30 frames at 60 gives 0.5.
		/// </summary>
		public gf32		FrametoSec( gf32 f ) { return f * m_f32FrameRatep1; }

		private gf32 m_f32FrameRate;
		private gf32 m_f32FrameRatep1;
		public gf32 f32FrameRate{ get{ return m_f32FrameRate; } }
		public gf32 f32FrameRatep1{ get{ return m_f32FrameRatep1; } }

		public enum enmLanguage : gs32
		{
			LN___JAPANESE = 0,
			LN___ENGLISH,
			/// <summary>
			/// LN___MAX is a count, not a language, and m_ostrLanguage has no entry for it.
			/// </summary>
			LN___MAX,
		};
		private enmLanguage m_eLanguage;
		public enmLanguage eLanguage {
			get{ return m_eLanguage;}
			set{ m_eLanguage = value; }
		}
		/// <summary>
		/// The setter casts any integer without a check; only 0 and 1 are valid indexes into the
		/// language arrays here and in clsGameMgr.
		/// </summary>
		public gs32 s32Language {
			get{ return (gs32)m_eLanguage;}
			set{ m_eLanguage = (enmLanguage)value; }
		}
		public string strLanguage{
			get{ return m_ostrLanguage[(gs32)m_eLanguage]; }
		}

		private clskMisc									m_ckMisc;
		private Microsoft.Xna.Framework.Graphics.SpriteBatch	m_cSpriteBatch;
		private Microsoft.Xna.Framework.Graphics.BasicEffect	m_cBasicEffect;
		private Microsoft.Xna.Framework.Graphics.Effect	m_cEffect;		// 3D用なので、2Dでは使わない
		private clskRender2d								m_ckRender2d;
		private clskRender3d								m_ckRender3d;
		private clskPeripheral								m_ckPeripheral = new clskPeripheral();

		public Microsoft.Xna.Framework.Graphics.SpriteBatch	cSpriteBatch{ get{ return m_cSpriteBatch; } }
		public Microsoft.Xna.Framework.Graphics.BasicEffect	cBasicEffect{ get{ return m_cBasicEffect; } }
		public Microsoft.Xna.Framework.Graphics.Effect	cEffect{ get{ return m_cEffect; } }
		private Microsoft.Xna.Framework.Color	m_sBackGroundColor = Microsoft.Xna.Framework.Color.CornflowerBlue;
		public Microsoft.Xna.Framework.Color sBackGroundColor{ 
			get{ return m_sBackGroundColor; } 
			set{ m_sBackGroundColor = value; }
		}
		private Microsoft.Xna.Framework.GraphicsDeviceManager	m_cGraphics;
		private System.Diagnostics.Stopwatch	m_cStopwatch;
		public Microsoft.Xna.Framework.GraphicsDeviceManager	cGraphics{ get{ return m_cGraphics; } }
		public Microsoft.Xna.Framework.Graphics.GraphicsDevice	cGraphicsDevice{ get{ return m_cGraphics.GraphicsDevice; } }
		public System.Diagnostics.Stopwatch	cStopwatch{ get{ return m_cStopwatch; } }

		private gf32	m_f32CpuMilliSec;
		public gf32		f32CpuMilliSec{ get{ return m_f32CpuMilliSec; } set{ m_f32CpuMilliSec = value; } }

	/// <summary>
	/// Asserts that the instance exists before returning it, unlike clsGameMgr.RS.
	/// </summary>
	public	// static
		static clskSys RS()
		{
			clskMisc.SUPER_ASSERT( !(tSingletonInstance==null) , 1409286144u , "... not exsit Singleton") ;
			return tSingletonInstance;
		}
	public	// static
		void init( ref Microsoft.Xna.Framework.Graphics.SpriteBatch cSpriteBatchI )
		{
			// Builds the BasicEffect and both renderers on the current graphics device, so the
			// device must already exist. The 2D and 3D renderers receive the same BasicEffect.
			m_ckMisc = new clskMisc(m_cGame);
			m_cSpriteBatch = cSpriteBatchI;
			var graphicsdev = cGraphicsDevice;
			m_cBasicEffect = new Microsoft.Xna.Framework.Graphics.BasicEffect(cGraphicsDevice);
			m_ckRender2d = new clskRender2d(ref m_cBasicEffect,ref graphicsdev);
			m_ckRender3d = new clskRender3d(ref m_cBasicEffect,ref graphicsdev);
		}

		protected override void LoadContent()
		{
			clskMisc.LoadContent_DP(ref m_cSpriteBatch);
			// cEffect stays null until this runs; clsGameMgr copies it in its constructor, so that
			// constructor has to come after this load.
			m_cEffect = m_cGame.Content.Load<Microsoft.Xna.Framework.Graphics.Effect>("Effect1") ;
		}
		public override void Update(Microsoft.Xna.Framework.GameTime cGameTimeI)
		{
			m_cGameTime_update = cGameTimeI;

			//	1フレームは(1/60)秒・sec
			//  少し低いspecのハードウェア対応モジュールでは処理が遅れることもあるので対応する。
			//	30fpsで動く箇所を作ってもよいように、elapsedを設ける
			m_f32ElapsedSec_update = (gf32)m_cGameTime_update.ElapsedGameTime.TotalSeconds;
			// Counts elapsed time in target frames: at a rate of 60, a 1/30 s update gives 2.0 and
			// a 1/60 s update gives 1.0.
			m_f32Elapsed1_update = m_f32ElapsedSec_update * m_f32FrameRate;
			m_f32ElapsedTotalSec_update= (gf32)m_cGameTime_update.TotalGameTime.TotalSeconds;

			// Both counters go up once per Update call, whatever time has elapsed.
			++m_s32GameCnt;
			++m_f32GameCnt;

			m_ckPeripheral.update();
			base.Update(m_cGameTime_update);
		}

		public override void Draw(Microsoft.Xna.Framework.GameTime cGameTimeI)
		{
			m_cGameTime_draw = cGameTimeI;

			m_f32ElapsedSec_draw = (gf32)m_cGameTime_draw.ElapsedGameTime.TotalSeconds;
			// Draw keeps its own time values and counters, apart from those of Update, since the
			// game can call the two a different number of times.
			m_f32Elapsed1_draw = m_f32ElapsedSec_draw * m_f32FrameRate;
			m_f32ElapsedTotalSec_draw= (gf32)m_cGameTime_draw.TotalGameTime.TotalSeconds;

			++m_s32DrawCnt;
			++m_f32DrawCnt;

			base.Draw(m_cGameTime_draw);
		}

	}
}
