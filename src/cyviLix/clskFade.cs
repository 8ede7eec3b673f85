///============================================================================
///	フェードイン/フェードアウトclsクラス
///============================================================================
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace cyviLix
{
/// <summary>
/// Full-screen colour fade. At most one exists at a time, tracked by the static instance.
/// </summary>
public class clskFade : clskLikeTask_DrawableGameComponent
{
	//=======================================================================
	/// クラス初期化：定数
	//=======================================================================
	private const int GCP___FADE_UPDATE = 1999999999;
	/// <summary>
	/// These very large orders place the fade after every other component in both update and draw,
	/// so its rectangle covers the whole frame.
	/// </summary>
	private const int GCP___FADE_DRAW = 1999999999;


	//=======================================================================
	/// オーバーロードしたメソッド
	//=======================================================================
	public sealed override void Update(GameTime cGameTimeI)
	{
		// Time counts down in real elapsed seconds, but alpha moves by a fixed step per update
		// sized for 60 updates a second. For example, a 0.5 s fade-in adds 1/30 per update and
		// reaches 1 after 30 updates.
		m_f32Sec -= m_rcSys.f32ElapsedSec_update;
		m_f32Alpha += m_f32Alpha_add1;
		// A non-dead fade stays on screen, clamped at 0 or 1, until isMaxAndDead removes it. Any
		// other fade removes itself once its seconds run out.
		if ( m_bNonDead )
		{
			clskMisc.limit( ref m_f32Alpha, 0, 1 );
		}
		else if ( m_f32Sec <= 0 ) 
		{
			remove();
		}

		base.Update(cGameTimeI);
	}

	public sealed override void Draw(GameTime cGameTimeI)
	{
		m_rcRender2d.dataAll(
			0, 0, clskSys.s32Width, clskSys.s32Height, new Color( m_sColor.R/255f, m_sColor.G/255f, m_sColor.B/255f, m_f32Alpha ) );

		base.Draw(cGameTimeI);
	}

	///========================================================
	/// メソッド
	///========================================================
	public static void t_add( clskFade.enmMode eMode, float f32Sec, Color sColor, bool bNonDead )
	{
		// The constructor asserts that no fade exists, so any current fade is removed first. A new
		// fade therefore replaces the old one instead of stacking on it.
		if ( RS() != null )
		{
			RS().remove();
		}
		new clskFade( eMode, f32Sec, sColor, bNonDead );
	}


	///========================================================
	/// init,del
	///========================================================
	public clskFade( enmMode eMode, float f32Sec, Color sColor, bool bNonDead) :
		base( GCP___FADE_UPDATE, GCP___FADE_DRAW )
	{
		clskMisc.SUPER_ASSERT( t_cSingletonInstance == null, 0x54785467u, "exsit Singleton" );
		t_cSingletonInstance = this;

		m_rcRender2d = clskRender2d.RS();
		
		m_eMode = eMode;
		m_f32Sec = f32Sec;
		m_sColor = sColor;
		m_bNonDead = bNonDead;

		clskMisc.SUPER_ASSERT( (0<m_f32Sec), 0x54785468u, "fade sec error" );

		//--- init ---
		m_f32Alpha_add1 = 1/(m_f32Sec*60);
		if ( m_eMode == enmMode.MD___IN ) {
			// Starting just inside 0..1 keeps isMaxAndDead from reporting completion on the very
			// first check.
			m_f32Alpha = 0.0000001f;
			m_f32Alpha_add1 = 1/(m_f32Sec*60);
		} else {
			m_f32Alpha = 0.9999999f;
			m_f32Alpha_add1 = -1/(m_f32Sec*60);
		}
	}

	public override void remove()
	{
		// Clearing the static first makes RS() return null and allows a new fade to be
		// constructed.
		t_cSingletonInstance = null;
		base.remove();
	}

	///========================================================
	/// アクセス
	///========================================================
	public static clskFade RS()
	{
		
		return t_cSingletonInstance;
	}

	//=======================================================================
	/// プロパティ
	//=======================================================================
	public bool isMaxAndDead()
	{
		// Valid only for non-dead fades. Returns true once alpha reaches either end; the fade has
		// then already been removed, so callers must not use it afterwards.
		clskMisc.SUPER_ASSERT( m_bNonDead, 0x54785469u, "fade : un non dead" );
		if ( m_f32Alpha <= 0 || 1 <= m_f32Alpha ) {
			remove();
			return true;
		}
		return false;
	}

	///========================================================
	/// プロパティ
	///========================================================
	public enum enmMode{
		MD___IN,
		MD___OUT,
	}
	
	///========================================================
	/// プライベート変数
	///========================================================
	private static clskFade t_cSingletonInstance = null;
	
	private clskRender2d m_rcRender2d;

	private enmMode m_eMode = enmMode.MD___IN;
	private float m_f32Sec = 0;
	private float m_f32Alpha_add1 = 0;
	private float m_f32Alpha = 0;
	private Color m_sColor;
	private bool m_bNonDead;
}
}
