/*
 * Holds one on-screen text message whose position, rotation, scale, colour and text are fixed at
 * construction and are only read back afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace cyviLix
{
	public class clskOneFontMessage
	{
		private	int			m_s32x		= 0;
		private	int			m_s32y		= 0;
		private	float		m_f32Rotate	= 0.0f;
		private	float		m_f32Scale;
		private	Color		m_sColor;
		private	string		m_cMessage;


		/// <summary>
		/// Color is a struct, so the value passed by ref is copied, and later changes by the caller
		/// do not reach the message.
		/// </summary>
		public clskOneFontMessage(	int s32x,
									int s32y,
									float f32Rotate,	
									float f32Scale,				
									ref Color rsColor,	
									string cMessage	)
		{
			m_s32x		= s32x		;
			m_s32y		= s32y		;
			m_f32Rotate	= f32Rotate	;
			m_f32Scale	= f32Scale	;
			m_sColor	= rsColor	;
			m_cMessage	= cMessage	;
		}

		public		int		s32x			{ get { return m_s32x		;	}}
		public		int		s32y			{ get { return m_s32y		;	}}
		public		float	f32Rotate		{ get { return m_f32Rotate	;	}}
		public		float	f32Scale		{ get { return m_f32Scale	;	}}
		public		Color	sColor			{ get { return m_sColor		;	}}
		public		string	cMessage		{ get { return m_cMessage	;	}}


	}
}
