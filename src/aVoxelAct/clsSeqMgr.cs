///============================================================================
/// シーケンス管理
///============================================================================
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using cyviLix;

using aVoxelAct;


///============================================================================
/// シーケンス管理
///============================================================================
namespace aVoxelAct
{
/// <summary>
/// Owns the one current screen component and swaps it on request. It also keeps options and a clear
/// count that last across screen changes, because this object stays alive.
/// </summary>
public class clsSeqMgr : clskLikeTask
{
	//=======================================================================
	/// メソッド
	//=======================================================================

	///========================================================
	///	init,del
	///========================================================
	public clsSeqMgr()
	{
		//--- new ---
		tSingletonInstance = this;
		
		// The singleton is set first, so RS() already works during and after this first switch.
		// The game always opens on the easy menu.
		changeSeq( enmSeq.EQ___EASY_MENU );
	}
	private static clsSeqMgr tSingletonInstance = null;
	public static clsSeqMgr RS() {
		// Asserts if no manager has been constructed yet.
		clskMisc.SUPER_ASSERT(tSingletonInstance != null, 0x78012342u, "... not exsit Singleton" );
		return tSingletonInstance;
	}


	/// <summary>
	/// Each switch resets the post effect if one exists and sends a vibration call. It then records
	/// the current sequence as the previous one, removes the current screen and stops its BGM, and
	/// builds the new screen. The new screen starts running as soon as it is constructed, because
	/// its base class registers it with the game's components.
	/// </summary>
	public void changeSeq( enmSeq eSeqI )
	{
		//--- リセット ---
		if ( clsPostEffect.RS() != null )
		{
			clsPostEffect.RS().reinit();
		}
		clskPeripheral.RS().setVibLR( 15, 0 );

		m_eSeq_old = m_eSeq;
		m_eSeq = eSeqI;
		// This is null only on the very first switch from the constructor, so that call stops no
		// BGM.
		if ( m_cLikeTask_DrawableGameComponent != null )
		{
			m_cLikeTask_DrawableGameComponent.remove();
			clsSoundMgr.RS().stop_bgm();
		}

		switch( m_eSeq )
		{
		case enmSeq.EQ___GAME:
		{
			// Entering play always clears mirror and TPS modes, but the camera option is kept.
			m_bMirrorMode = m_bTpsMode = false;
			m_cLikeTask_DrawableGameComponent = new clsGameMgr();
			break;
		}
		case enmSeq.EQ___CREDIT:
		{
			m_cLikeTask_DrawableGameComponent = new clsCredit();
			break;
		}
		case enmSeq.EQ___HELP:
		{
			m_cLikeTask_DrawableGameComponent = new clsHelp();
			break;
		}
		// EQ___NONE and EQ___MAX have no case: the old screen is removed and no new one is
		// created.
		case enmSeq.EQ___EASY_MENU:
		{
			m_cLikeTask_DrawableGameComponent = new clsEasyMenu();
			break;
		}
		}
	}

	/// <summary>
	/// changeSeq stores the current sequence as the old one, so this toggles. For example, menu to
	/// help, then backSeq returns to menu and the old sequence becomes help.
	/// </summary>
	public void backSeq()
	{
		changeSeq( eSeq_old );
	}

	public bool isGame()
	{
		return ( m_eSeq == enmSeq.EQ___GAME );
	}
	public bool isGamePause()
	{
		// The && short-circuits, so clsGameMgr.RS() is only queried while the game sequence is
		// active.
		return ( m_eSeq == enmSeq.EQ___GAME && clsGameMgr.RS().isPause() );
	}



	///========================================================
	///	読み書きパブリック
	///========================================================
	public clsSeqMgr.enmSeq eSeq
	{
		get {
			return m_eSeq;
		}
		// Assigning here only changes the field. Unlike changeSeq, it neither removes nor creates
		// a screen.
		set {
			m_eSeq = value;
		}
	}

	public clsSeqMgr.enmSeq eSeq_old
	{
		get {
			return m_eSeq_old;
		}
		set {
			m_eSeq_old = value;
		}
	}
	
	public int	s32ClearCnt {
		get {
			return m_s32ClearCnt;
		}
		set {
			m_s32ClearCnt = value;
		}
	}

	public bool bOptionCameraMode {
		get {
			return m_bOptionCameraMode;
		}
		set {
			m_bOptionCameraMode = value;
		}
	}
	public bool bMirrorMode {
		get {
			return m_bMirrorMode;
		}
		set {
			m_bMirrorMode = value;
		}
	}
	public bool bTpsMode {
		get {
			return m_bTpsMode;
		}
		set {
			m_bTpsMode = value;
		}
	}


	///========================================================
	/// プロパティ
	///========================================================
	public enum enmSeq{
		EQ___NONE,
		EQ___GAME,
		EQ___CREDIT,
		EQ___HELP,
		EQ___EASY_MENU,
		
		EQ___MAX
	}


	///========================================================
	/// プライベート変数
	///========================================================
	//--- シーケンス ---
	private clsSeqMgr.enmSeq m_eSeq = clsSeqMgr.enmSeq.EQ___NONE;
	private clsSeqMgr.enmSeq m_eSeq_old = clsSeqMgr.enmSeq.EQ___NONE;

	private cyviLix.clskLikeTask_DrawableGameComponent m_cLikeTask_DrawableGameComponent = null;

	private int m_s32ClearCnt = 0;

	//--- オプション ---
	private bool m_bOptionCameraMode = false;
	private bool m_bMirrorMode = false;
	private bool m_bTpsMode = false;
}
}
