///============================================================================
/// エラーを返す
///============================================================================
using System;
namespace cyviLix
{
/// <summary>
/// All state is static: one pending error kind and message, shared across the process and printed
/// to the console by render.
/// </summary>
public class clskError
{
	///========================================================
	/// load
	///========================================================
	public clskError()
	{
	}

	///========================================================
	/// 描画
	///========================================================
	public static void render()
	{
		render( true );
	}
	public static void render( bool bKeyWait )
	{
		switch( m_eError )
		{
		// With no error, nothing is printed and there is no key wait, whatever bKeyWait says.
		case enmError.ER___NONE: return;
		case enmError.ER___DRAW_HELP:
		{
			clskMisc.OR( "━━━━ hello! {0} ━━━━\n", clskMisc.cAppliNameVer );
			// ER___DRAW_HELP expects methodDelegate_help to be assigned before render is called.
			m_methodDelegate_help();
			break;
		}
		default:
		{
			clskMisc.OR( "━━━━ hello! {0} ━━━━\n", clskMisc.cAppliNameVer );
			clskMisc.OR( "error：{0}", m_cError );
			break;
		}
		}

		if ( bKeyWait ) {
			clskMisc.OR( "\n" );
			clskMisc.OR( "press any" );
			// Blocks until a line is read from standard input.
			System.Console.In.ReadLine();
		}
	}

	///========================================================
	/// set
	///========================================================
	public static void set( enmError eError, string format, params object[] args )
	{
		m_eError = eError;
		// The message is built with String.Format. For example, set(ER___FILE_NOT_EXIST, "{0}
		// missing", "a.ini") stores "a.ini missing".
		m_cError = System.String.Format( format, args );
	}
	/// <summary>
	/// Only the kind changes; the previous message text is kept.
	/// </summary>
	public static void set( enmError eError )
	{
		m_eError = eError;
	}

	///========================================================
	/// アクセス
	///========================================================
	public static clskError.enmError eError {
		get {
			return m_eError;
		}
	}
	public static Delegate_help methodDelegate_help {
		get {
			return m_methodDelegate_help;
		}
		set {
			m_methodDelegate_help = value;
		}
	}

	///========================================================
	/// ハードコード
	///========================================================
	public enum enmError {
		ER___NONE,
		ER___DRAW_HELP,
		ER___ARG_ERR,
		ER___ARG_ERR_INI,
		ER___FILE_NOT_EXIST,
		ER___FILE_READ,
		ER___FILE_READ_INI,
		
		ER___MAX
	}

	/// delegate
	public delegate void Delegate_help();
	
	///========================================================
	/// プライベート変数
	///========================================================
	private static enmError m_eError = enmError.ER___NONE;
	private static string m_cError = "";
	private static Delegate_help m_methodDelegate_help = null;
}
}
