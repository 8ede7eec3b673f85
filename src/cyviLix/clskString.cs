///============================================================================
/// クラス
///============================================================================
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace cyviLix
{
/// <summary>
/// Static search and copy helpers that work on a StringBuilder directly, without converting it to a
/// string. The constructor does nothing.
/// </summary>
public class clskString
{
	///========================================================
	/// initialize static
	///========================================================
	public clskString(Game cGameI)
	{
	}


	///========================================================
	/// １バイト文字
	///========================================================
	public static int indexOf( ref System.Text.StringBuilder rcSb, string cValue, int  s32StartIndex )
	{
		// Plain scan: at each start position, cValue is compared character by character. The inner
		// bound stops at the buffer end, so a partial match at the tail never counts. E.g. "abcab"
		// searched for "ab" from 1 returns 3. An empty cValue matches at s32StartIndex whenever
		// that index is inside the buffer.
		for( ; s32StartIndex < rcSb.Length; s32StartIndex++ )
		{
			int	s32chk = 0;
			for( int s32ii = 0; s32ii < cValue.Length && s32StartIndex + s32ii < rcSb.Length; s32ii++ )
			{
				if ( rcSb[s32StartIndex + s32ii] != cValue[s32ii] )
				{
					break;
				}
				s32chk ++;
			}
			if ( s32chk == cValue.Length )
			{
				return s32StartIndex;
			}
		}
		return -1;
	}
	/// <summary>
	/// Same search, with a StringBuilder as the pattern.
	/// </summary>
	public static int indexOf( ref System.Text.StringBuilder rcSb, ref StringBuilder cValue, int  s32StartIndex )
	{
		for( ; s32StartIndex < rcSb.Length; s32StartIndex++ )
		{
			int	s32chk = 0;
			for( int s32ii = 0; s32ii < cValue.Length && s32StartIndex + s32ii < rcSb.Length; s32ii++ )
			{
				if ( rcSb[s32StartIndex + s32ii] != cValue[s32ii] )
				{
					break;
				}
				s32chk ++;
			}
			if ( s32chk == cValue.Length )
			{
				return s32StartIndex;
			}
		}
		return -1;
	}

	public static int indexOf( ref System.Text.StringBuilder rcSb, char c8Value, int  s32StartIndex )
	{
		// Returns the first index at or after s32StartIndex that holds c8Value. Returns -1 if
		// there is none, including when the start is already past the end.
		for( ; s32StartIndex < rcSb.Length; s32StartIndex++ )
		{
			if ( rcSb[s32StartIndex] == c8Value )
			{
				return s32StartIndex;
			}
		}
		return -1;
	}

	public static int lastIndexOf( ref System.Text.StringBuilder rcSb, string cValue, int  s32StartIndex )
	{
		// Scans backward from s32StartIndex down to 0 and returns the nearest start where cValue
		// fits and fully matches; otherwise returns -1.
		for( ; 0 <= s32StartIndex; s32StartIndex-- )
		{
			int	s32chk = 0;
			for( int s32ii = 0; s32ii < cValue.Length && s32StartIndex + s32ii < rcSb.Length; s32ii++ )
			{
				if ( rcSb[s32StartIndex + s32ii] != cValue[s32ii] )
				{
					break;
				}
				s32chk ++;
			}
			if ( s32chk == cValue.Length )
			{
				return s32StartIndex;
			}
		}
		return -1;
	}
	public static int lastIndexOf( ref System.Text.StringBuilder rcSb, ref StringBuilder cValue, int  s32StartIndex )
	{
		for( ; 0 <= s32StartIndex; s32StartIndex-- )
		{
			int	s32chk = 0;
			for( int s32ii = 0; s32ii < cValue.Length && s32StartIndex + s32ii < rcSb.Length; s32ii++ )
			{
				if ( rcSb[s32StartIndex + s32ii] != cValue[s32ii] )
				{
					break;
				}
				s32chk ++;
			}
			if ( s32chk == cValue.Length )
			{
				return s32StartIndex;
			}
		}
		return -1;
	}
	public static int lastIndexOf( ref System.Text.StringBuilder rcSb, char c8Value, int  s32StartIndex )
	{
		// s32StartIndex must be below Length, since the first step indexes it directly.
		for( ; 0 <= s32StartIndex; s32StartIndex-- )
		{
			if ( rcSb[s32StartIndex] == c8Value )
			{
				return s32StartIndex;
			}
		}
		return -1;
	}

	public static int lastIndexOf( ref System.Text.StringBuilder rcSb, char c8Value )
	{
		// Returns the position just after the last c8Value, not its index: "a/b" with '/' gives 2.
		// Returns -1 if the character is absent.
		int s32Index = rcSb.Length;
		for( ; 0 < s32Index; s32Index-- )
		{
			if ( rcSb[s32Index-1] == c8Value )
			{
				return s32Index;
			}
		}
		return -1;
	}

	public static bool equals( ref System.Text.StringBuilder rcL, ref System.Text.StringBuilder rcR )
	{
		for( int s32ii = 0; ( s32ii<rcL.Length && s32ii < rcR.Length ); s32ii++ )
		{
			if( rcL[s32ii] != rcR[s32ii] )
			{
				return false;
			}
		}
		return rcL.Length == rcR.Length;
	}

	public static void clear( ref System.Text.StringBuilder rcSb, int s32s, int s32e )
	{
		// Overwrites positions s32s up to, but not including, s32e with '\n'. The length does not
		// change, and the indices must lie inside the buffer.
		for( ; s32s < s32e; s32s++ )
		{
			rcSb[s32s] = '\n';
		}
	}

	///========================================================
	/// 出力猫
	///========================================================
	//s32start から char c8Value を探し、文字列を rcOut へ書き出す
	//  見つかった位置の次 または -1 を 返す
	public static int copyFindChar( out StringBuilder rcOut, ref StringBuilder rcSb, char c8Value, int  s32StartIndex ) {
		// rcOut receives the characters before the delimiter. E.g. "key=val" with '=' from 0
		// leaves "key" and returns 4, ready for the next parse step. If the delimiter is absent,
		// rcOut holds the rest of the buffer and -1 is returned.
		rcOut = new StringBuilder(rcSb.Length);
		
		for( ; s32StartIndex < rcSb.Length; s32StartIndex++ )
		{
			if ( rcSb[s32StartIndex] == c8Value )
			{
				return s32StartIndex + 1;
			}
			rcOut.Append(rcSb[s32StartIndex]);
		}
		return -1;
	}

	//ファイル名から ディレクトリだけを切り抜く
	public static int copyDirName( out System.Text.StringBuilder rcOut, ref System.Text.StringBuilder rcSb )
	{
		rcOut = new System.Text.StringBuilder(rcSb.Length);
		
		// A backslash anywhere takes priority over slashes; '/' is only tried when the buffer
		// contains no '\'.
		int s32Pos = lastIndexOf(ref rcSb, '\\');
		if( s32Pos < 0 ) {
			s32Pos = lastIndexOf(ref rcSb, '/');
			if( s32Pos < 0 ) {
				return -1;
			}
		}
		int s32StartIndex = 0;
		// s32Pos is one past the separator, so the separator itself is copied. For example,
		// "dir\f.txt" gives "dir\" and returns 5.
		for( ; s32StartIndex < s32Pos; s32StartIndex++ ) {
			rcOut.Append(rcSb[s32StartIndex]);
		}
		
		return s32StartIndex + 1;
	}


	///========================================================
	/// 半角・全角文字を判別
	///========================================================
	public static bool isZenkaku(string rcString)
	{
		// Compares the Shift_JIS byte count with the character count. Any character that needs two
		// bytes makes the whole string count as full-width: "abc" gives 3 and 3, so false, while
		// one kanji among ASCII gives true.
		System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
		System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
		int s32ByteCount = enc.GetByteCount(rcString);

		//文字列の長さを取得。半角・全角は関係ない。
		int len = rcString.Length;

		if (s32ByteCount == len) {
			return false; //半角文字である
		} else {
			return true; //全角文字である
		}
	}
}
}
