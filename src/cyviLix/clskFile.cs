/*
 * Wraps one file path for whole-text reading and writing and for text processing on the loaded
 * buffer. A typical flow reads the text, blanks comments or ignore words in place, and expands an
 * #include into a list of file names. It then gathers the file-like lines with
 * analyzeFileList_text and records their last-write times. Blanking overwrites characters instead
 * of removing them, so offsets into the buffer keep their meaning. Read failures and missing files
 * are reported through clskError, and the method returns false.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Text;

namespace cyviLix
{
public class clskFile
{
	public clskFile(string cName)
	{
		m_cName = cName;

		m_cOnlyFileName = getOnlyFileName(m_cName);
		return;
	}

	/// <summary>
	/// Reads the whole file into the text buffer and sets the size. Any exception is reported as a
	/// missing file.
	/// </summary>
	public bool				read_text()
	{
		try
		{
			TextReader		cTf		= new StreamReader(m_cName);
			m_cBuffer_text			= new StringBuilder(cTf.ReadToEnd());
			m_s32Size				= m_cBuffer_text.Length;
			cTf.Close();
		}
		catch(Exception)
		{
			clskError.set(clskError.enmError.ER___FILE_NOT_EXIST, "{0}が存在しまテン", m_cName);
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Writes the text buffer back to the same path. An exception returns false without being
	/// reported.
	/// </summary>
	public bool				write_text()
	{
		try
		{
			TextWriter		cTf		= new StreamWriter(m_cName);
			
			cTf.Write(m_cBuffer_text);
			cTf.Close();
		}
		catch(Exception)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Overwrites each span from a start marker through its end marker with newlines, keeping the
	/// buffer length. For example, with "//" and "\n", "a//b\nc" becomes "a" followed by four
	/// newlines and then "c". The end search begins two characters past the start, and scanning
	/// stops when either marker is not found.
	/// </summary>
	public void				cutComment_text(string cS, string cE)
	{
		int				i;
		int				s32St;
		int				s32Ed;

		for(i=0; i<m_cBuffer_text.Length; i++)
		{
			s32St					= clskString.indexOf(ref m_cBuffer_text, cS, i);
			if(s32St < 0)	break;
			i						= s32St;

			s32Ed					= clskString.indexOf(ref m_cBuffer_text, cE, s32St + 2);
			if(s32Ed < 0)	break;
			i						= s32Ed;

			while(s32St < s32Ed + cE.Length)
			{
				m_cBuffer_text[s32St++]		= '\n';
			}
		}

		return;
	}

	/// <summary>
	/// Overwrites every occurrence of the word with spaces of the same length. For example,
	/// removing "foo" from "a foo b" gives "a" followed by five spaces and "b". The search resumes
	/// just after each hit.
	/// </summary>
	public void				cutComment_text(StringBuilder cS)
	{
		int				i;
		int				s32St;
		int				s32Ed;

		for(i=0; i<m_cBuffer_text.Length; i=s32Ed+1)
		{
			s32St					= clskString.indexOf(ref m_cBuffer_text, ref cS, i);
			if(s32St < 0)	break;

			s32Ed					= cS.Length;
			s32Ed					+= s32St;

			while(s32St < s32Ed)
			{
				m_cBuffer_text[s32St++]		= ' ';
			}
		}

		return;
	}

	public void				cutComment_text()
	{
		// Line comments are blanked before block comments.
		cutComment_text("//", "\n");
		cutComment_text("/*", "*/");

		return;
	}

	/// <summary>
	/// Handles only the first #include. It finds the quoted name, clears the directive through
	/// clskString.clear, reads the named file and collects its file list. Each entry is then
	/// prefixed with the included file's directory and inserted at the directive's position, one
	/// per line. Any failed step returns false.
	/// </summary>
	public bool				include_text()
	{
		int				i;
		int				s32St;
		int				s32Ed;
		clskFile		cFile		= null;
		StringBuilder	cIncludeFileName;
		StringBuilder	cDirName;

		s32St					= clskString.indexOf(ref m_cBuffer_text, "#include", 0);
		if(s32St < 0)	return false;

		i						= s32St + "#include".Length;

		i						= clskString.indexOf(ref m_cBuffer_text, '"', i);
		if(i < 0)	return false;
		
		cIncludeFileName		= null;

		s32Ed					= clskString.copyFindChar(out cIncludeFileName, ref m_cBuffer_text, '"', i + 1);
		if(s32Ed < 0)	return false;

		clskString.clear(ref m_cBuffer_text, s32St, s32Ed);

		cFile					= new clskFile(cIncludeFileName.ToString());

		if(!cFile.read_text())	return false;

		cDirName				= null;
		clskString.copyDirName(out cDirName, ref cIncludeFileName);
		cFile.analyzeFileList_text();

		foreach(StringBuilder s in cFile.acFileListString)
		{
			s.Insert(0, cDirName.ToString());
			
			// Once the insertion point reaches the buffer end, entries are appended with a line
			// break instead. s32St advances by the entry length plus one, so the entries keep
			// their order.
			if(s32St < m_cBuffer_text.Length)
			{
				m_cBuffer_text.Insert(s32St, s.ToString() + '\n');
			}
			else
			{
				m_cBuffer_text.AppendLine(s.ToString());
			}

			s32St				+= s.Length + 1;
		}

		return true;
	}

	public void				cutIgnoreWord_text(List<StringBuilder> cIw)
	{
		for(int i=0; i<cIw.Count; i++)
		{
			cutComment_text(cIw[i]);
		}

		return;
	}

	/// <summary>
	/// Trims spaces and tabs from both ends only.
	/// </summary>
	public StringBuilder		getCharable(string str)
	{
		return new StringBuilder(str.TrimStart(' ', '\t').TrimEnd(' ', '\t'));
	}

	/// <summary>
	/// Replaces everything after the last dot. For example, "a.txt" with "bak" gives "a.bak".
	/// Without a dot the extension is appended directly, so "a" becomes "abak".
	/// </summary>
	public static void			changeExt(ref string rcName, string cExt)
	{
		int				i		= rcName.LastIndexOf(".");
		if(0 <= i)
		{
			rcName				= rcName.Remove(i+1, rcName.Length - (i+1));
		}

		rcName					= rcName + cExt;

		return;
	}

	/// <summary>
	/// Removes everything through the last backslash. Forward slashes are not treated as
	/// separators.
	/// </summary>
	public static string		getOnlyFileName(string cName)
	{
		int				i;
		string			s		= cName;

		i						= s.LastIndexOf("\\");
		if(0 <= i)
		{
			i++;
			s					= s.Remove(0, i);
		}

		return s;
	}

	/// <summary>
	/// Treats a line as a file name when it holds a dot followed by a character other than '/',
	/// '\\' or '.', so "../" prefixes are passed over until the extension dot. The whole line is
	/// trimmed, for example "  dir/a.png " becomes "dir/a.png", and it is added unless Equals
	/// matches an existing entry. Scanning resumes after that line.
	/// </summary>
	public void				analyzeFileList_text()
	{
		int				i;
		int				s32St;
		int				s32Ed;
		StringBuilder	s;
		bool			bWS;

		for(i=0; i<m_cBuffer_text.Length; i++)
		{
			s32St				= clskString.indexOf(ref m_cBuffer_text, '.', i);
			if(s32St < 0)	break;
			
			i					= s32St							= s32St + 1;
			if(m_cBuffer_text.Length <= s32St)	break;

			if(m_cBuffer_text[s32St]	== '/'	||
				m_cBuffer_text[s32St]	== '\\'	||
				m_cBuffer_text[s32St]	== '.')		{continue;}

			s32Ed				= clskString.lastIndexOf(ref m_cBuffer_text, '\n', s32St);
			if(s32Ed < 0)
			{
				s32Ed = 0;
			}
			else
			{
				s32Ed++;
			}

			s32St				= clskString.indexOf(ref m_cBuffer_text, '\n', s32St);
			if(s32St < 0)	s32St = m_cBuffer_text.Length;

			i					= s32St;

			s					= getCharable(m_cBuffer_text.ToString().Substring(s32Ed, s32St - s32Ed));

			bWS					= false;
			foreach(StringBuilder s1 in m_acFileListString)
			{
				if(s1.Equals(s))	{bWS = true;	break;}
			}

			if(!bWS)	m_acFileListString.Add(s);
		}

		return;
	}

	/// <summary>
	/// Records each listed file's last-write time as text. A time whose hash equals that of file
	/// time zero, which File.GetLastWriteTime reports for a missing path, counts as missing and
	/// returns false. Entries added before the failure stay in the list.
	/// </summary>
	public bool				getLastWriteTime_text()
	{
		DateTime		cTime;
		long			lTimeCode;

		cTime					= DateTime.FromFileTime(0);
		lTimeCode				= cTime.GetHashCode();

		foreach(StringBuilder s in m_acFileListString)
		{
			cTime				= File.GetLastWriteTime(s.ToString());
			if(cTime.GetHashCode() == lTimeCode)
			{
				clskError.set(clskError.enmError.ER___FILE_NOT_EXIST, "{0}が存在しまテン", s);
				return false;
			}

			m_acLastWriteTimeString.Add(new StringBuilder(cTime.ToString()));
		}

		return true;
	}

	/// <summary>
	/// Returns the same StringBuilder, so edits made through it change this buffer.
	/// </summary>
	public void				getBuffer_text(out StringBuilder sb)
	{
		sb						= m_cBuffer_text;

		return;
	}

	public void				getBuffer_binary(out byte[] sb)
	{
		sb						= m_aBuffer_binary;

		return;
	}

	public void				delete()
	{
		File.Delete(m_cName);

		return;
	}

	public void				delete(string cName)
	{
		File.Delete(cName);

		return;
	}

	public void				remove(string cBackName)
	{
		File.Move(m_cName, cBackName);
	}

	/// <summary>
	/// Acts only when the stream already holds data. It closes the writer and copies the file to
	/// the backup-extension name, replacing any older backup. It then deletes the original and
	/// reopens an empty stream and writer on the path, handing both back through the refs.
	/// </summary>
	public void				createBackUpFile(ref Stream rcStream, ref BinaryWriter rcWriter, string cBackExtName)
	{
		if(0 < rcStream.Length)
		{
			rcWriter.Close();

			string			cName	= m_cName;

			clskFile.changeExt(ref cName, cBackExtName);
			File.Delete(cName);
			File.Copy(m_cName, cName);
			delete();
			rcStream				= File.OpenWrite(m_cName);
			rcWriter				= new BinaryWriter(rcStream);
		}

		return;
	}

	//***********
	//
	//アクセサ
	//
	//***********
	public string			cName
	{
		get{return m_cName;}
		// Setting the path also refreshes the file-name-only part.
		set{m_cName = value;	m_cOnlyFileName	= getOnlyFileName(m_cName);}
	}
	public string			cOnlyFileName
	{
		get{return m_cOnlyFileName;}
	}
	public StringBuilder	cBuffer_text
	{
		get{return m_cBuffer_text;}
		// Assigning a buffer also updates the stored size.
		set{m_cBuffer_text = value;		m_s32Size = m_cBuffer_text.Length;}
	}
	public byte[]			aBuffer_binary
	{
		get{return m_aBuffer_binary;}
		set{m_aBuffer_binary = value;	m_s32Size = m_aBuffer_binary.Length;}
	}
	public List<StringBuilder>	acFileListString
	{
		get{return m_acFileListString;}
		set{m_acFileListString = value;}
	}
	public List<StringBuilder>	acLastWriteTimeString
	{
		get{return m_acLastWriteTimeString;}
		set{m_acLastWriteTimeString = value;}
	}
	//***********
	//
	//メンバ
	//
	//***********
	private const int		FILE_LIST_CAPACITY				= 1024;
	private	string						m_cName;
	private	string						m_cOnlyFileName;
	private StringBuilder				m_cBuffer_text;
	private byte[]						m_aBuffer_binary;
	private int							m_s32Size;
	private List<StringBuilder>			m_acFileListString				= new List<StringBuilder>(FILE_LIST_CAPACITY);
	private List<StringBuilder>			m_acLastWriteTimeString			= new List<StringBuilder>(FILE_LIST_CAPACITY);
}

}
