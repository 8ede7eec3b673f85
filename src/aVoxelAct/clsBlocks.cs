/*
 * Loads a list of coloured, scaled blocks from a content stream and hands that list to a voxel
 * renderer for drawing. The content pipeline calls blk_Readers.Read, which builds a clsBlocks. Its
 * constructor takes the effect and graphics device from clskSys, parses the header and block
 * records in load, and only then creates the renderer over the filled list. Each record becomes a
 * clsSetBlock holding position, scale and colour. setVb binds the shared block buffers from
 * clsGame1, while render, renderOrtho and updateVb pass straight through to the renderer.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using cyviLix;


namespace aVoxelAct
{
//---------------------------------------------------------
//
//
//                      clsSetBlock
//
// 
//---------------------------------------------------------
public class clsSetBlock
{
	public Vector3		m_sPos;
	public Vector3		m_sScale;
	public Vector4		m_sColor;

	public clsSetBlock()
	{
		m_sPos					= m_sScale		= Vector3.Zero;
		m_sColor				= Vector4.Zero;

		return;
	}
	public clsSetBlock(ref Vector3 rsPos, ref Vector3 rsScale, ref Vector4 rsColor)
	{
		m_sPos					= rsPos;
		m_sScale				= rsScale;
		m_sColor				= rsColor;

		return;
	}
	public clsSetBlock(clsSetBlock cSetBlock)
	{
		m_sPos					= cSetBlock.m_sPos;
		m_sScale				= cSetBlock.m_sScale;
		m_sColor				= cSetBlock.m_sColor;

		return;
	}
	public clsSetBlock(ref Vector3 rsPos, ref Vector4 rsColor)
	{
		m_sPos					= rsPos;
		m_sScale				= Vector3.One;
		m_sColor				= rsColor;

		return;
	}

	/// <summary>
	/// Compares all three vectors field by field, so two distinct instances with equal position,
	/// scale and colour count as equal.
	/// </summary>
	public static bool		operator == (clsSetBlock sL, clsSetBlock sR)
	{
		if(
			(sL.m_sPos		== sR.m_sPos)	&&
			(sL.m_sScale	== sR.m_sScale)	&&
			(sL.m_sColor	== sR.m_sColor))	return true;

		return false;
	}

	public static bool		operator != (clsSetBlock sL, clsSetBlock sR)
	{
		return !(sL == sR);
	}

	public override bool	Equals(object o)
	{
		clsSetBlock		cO		= (clsSetBlock)o;
		return (this==cO);
	}

	/// <summary>
	/// Sums all ten float components and truncates the sum to int. For example, position (1,2,3),
	/// scale (1,1,1) and colour (0.5,0.5,0.5,1) sum to 6 + 3 + 2.5 = 11.5, which becomes 11. Equal
	/// blocks sum the same values, so they hash the same.
	/// </summary>
	public override int		GetHashCode()
	{
		return (int)(
					m_sPos.X + m_sPos.Y + m_sPos.Z + m_sScale.X + m_sScale.Y + m_sScale.Z + m_sColor.X + m_sColor.Y + m_sColor.Z + m_sColor.W
					);

	}

	/// <summary>
	/// Byte size of one serialized record, made of 3 + 3 + 4 floats, that is 12 + 12 + 16 = 40
	/// bytes. load divides the declared data size by this value to get the record count.
	/// </summary>
	public static int		SizeInBytes
	{
		get {return	Marshal.SizeOf(typeof(Vector3)) + Marshal.SizeOf(typeof(Vector3)) + Marshal.SizeOf(typeof(Vector4));}
	}
}

public class blk_Readers : ContentTypeReader<clsBlocks>
{
        protected override clsBlocks Read(ContentReader input, clsBlocks existingInstance)
        {
			return new clsBlocks(input);
        }

}
//---------------------------------------------------------
//
//
//                      clsBlocks
//
// 
//---------------------------------------------------------
public class clsBlocks
{	
	GraphicsDevice							m_rcGraphicsDevice;
	Effect									m_rcEffect;
	clsVoxelRenderer						m_cVoxelRenderer;
	
	/// <summary>
	/// Block-space dimensions, read from the header as floats and truncated to int.
	/// </summary>
	int										m_s32BdX;
	int										m_s32BdY;
	int										m_s32BdZ;

	/// <summary>
	/// Half of each dimension, taken with a right shift. For example, 15 gives 7, and for negative
	/// values the shift rounds toward negative infinity.
	/// </summary>
	int										m_s32BdX_h;
	int										m_s32BdY_h;
	int										m_s32BdZ_h;

	uint									m_u32Attr;
	/// <summary>
	/// The same list instance is passed to the renderer at construction and again in updateVb, and
	/// it is exposed through sSetBlockList.
	/// </summary>
	List<clsSetBlock>						m_sSetBlockList				= new List<clsSetBlock>(1024);
	
	//**********************************************
	//
	//
	//アクセサ
	//
	//
	//**********************************************
	public List<clsSetBlock>sSetBlockList
	{
		get{return m_sSetBlockList;}
	}
	public int				s32BdX
	{
		get{return m_s32BdX;}
	}
	public int				s32BdY
	{
		get{return m_s32BdY;}
	}
	public int				s32BdZ
	{
		get{return m_s32BdZ;}
	}
	public int				s32BdX_h
	{
		get{return m_s32BdX_h;}
	}
	public int				s32BdY_h
	{
		get{return m_s32BdY_h;}
	}
	public int				s32BdZ_h
	{
		get{return m_s32BdZ_h;}
	}
	public uint				u32Attr
	{
		get{return m_u32Attr;}
	}

	//**********************************************
	//
	//
	//ロード・設定
	//
	//
	//**********************************************
	public clsBlocks(ContentReader input)
	{
		m_rcEffect							= clskSys.RS().cEffect;
		m_rcGraphicsDevice					= clskSys.RS().cGraphicsDevice;

		// Parses the data first, so the list is already filled when it is passed to the renderer
		// on the next line.
		load(input);
		m_cVoxelRenderer					= new clsVoxelRenderer(ref m_sSetBlockList);

		return;
	}

	private void			load(ContentReader input)
	{
		// The first int is the byte length of the record data. For example, 400 / 40 gives 10
		// records, and any remainder is dropped by the integer division.
		int					s32Size		= input.ReadInt32();
		int					s32Num		= s32Size / clsSetBlock.SizeInBytes;
		Vector3				sPos		= new Vector3();
		Vector3				sScale		= new Vector3();
		Vector4				sColor		= new Vector4();
		
		// The value is discarded, but it must still be read so the attribute and dimension fields
		// that follow line up.
		input.ReadInt32();//blank

		m_u32Attr						= input.ReadUInt32();
		m_s32BdX						= (int)input.ReadSingle();
		m_s32BdY						= (int)input.ReadSingle();
		m_s32BdZ						= (int)input.ReadSingle();
		
		m_s32BdX_h						= m_s32BdX >> 1;
		m_s32BdY_h						= m_s32BdY >> 1;
		m_s32BdZ_h						= m_s32BdZ >> 1;

		// Each record holds ten floats in this order: position xyz, scale xyz, then colour xyzw.
		// The same three local vectors are reused on every pass, and because they are structs,
		// each clsSetBlock receives its own copies.
		for(int i=0; i<s32Num; i++)
		{
			//pos
			sPos.X						= input.ReadSingle();
			sPos.Y						= input.ReadSingle();
			sPos.Z						= input.ReadSingle();
			//sca
			sScale.X					= input.ReadSingle();
			sScale.Y					= input.ReadSingle();
			sScale.Z					= input.ReadSingle();
			//col
			sColor.X					= input.ReadSingle();
			sColor.Y					= input.ReadSingle();
			sColor.Z					= input.ReadSingle();
			sColor.W					= input.ReadSingle();

			m_sSetBlockList.Add(new clsSetBlock(ref sPos, ref sScale, ref sColor));
		}

		return;
	}

	public void			setVb()
	{
		// Binds the block index and vertex buffers held statically on clsGame1.
		// clsHud.renderButton calls this right before renderOrtho.
		m_rcGraphicsDevice.Indices			= clsGame1.IndexBuffer_block;
		m_rcGraphicsDevice.SetVertexBuffer(clsGame1.cVb_block_idx);

		return;
	}

	public void			render(ref Matrix rsMatrix0)
	{
		m_cVoxelRenderer.render(ref rsMatrix0);
		return;
	}

	public void			renderOrtho(ref Matrix rsMatrix0)
	{
		m_cVoxelRenderer.renderOrtho(ref rsMatrix0);
		return;
	}

	public void			updateVb()
	{		
		m_cVoxelRenderer.updateVb(ref m_sSetBlockList);
		return;
	}
}
}
