/*
 * Wraps one off-screen RenderTarget2D of the caller's size, cleared to a background colour taken
 * from clskSys. Callers bracket their drawing with setRenderTarget and resetRenderTarget, which
 * points the device back at the back buffer, and then read the result as a Texture2D.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace cyviLix
{
	public class clskRenderTarget
	{
		private GraphicsDevice m_rcGraphicsDevice;

		private RenderTarget2D m_cRenderTarget;			// 本体.

		private Microsoft.Xna.Framework.Color m_sBgColor;		//背景色.

		private Int32 m_s32w;
		private Int32 m_s32h;

		public clskRenderTarget(Int32 s32wI, Int32 s32hI, SurfaceFormat eSurfaceFormat, DepthFormat eDepthFormat)
		{
			m_rcGraphicsDevice = clskSys.RS().cGraphicsDevice;

			m_s32w = s32wI;
			m_s32h = s32hI;

			PresentationParameters rcPp = m_rcGraphicsDevice.PresentationParameters;

			// No mipmaps are made, and the multisample count follows the back buffer.
			// PreserveContents keeps earlier drawing when the target is bound again without a
			// clear.
			m_cRenderTarget = new RenderTarget2D(m_rcGraphicsDevice, m_s32w, m_s32h,
				false, eSurfaceFormat, eDepthFormat, rcPp.MultiSampleCount, RenderTargetUsage.PreserveContents);


			m_sBgColor = clskSys.RS().sBackGroundColor;

			// Binding with a clear and unbinding straight away leaves the new target filled with
			// the background colour.
			setRenderTarget(true);
			resetRenderTarget();
		}

		public void setRenderTarget(bool bClear)
		{
			m_rcGraphicsDevice.SetRenderTarget(m_cRenderTarget);
			if (bClear)
			{
				m_rcGraphicsDevice.Clear(m_sBgColor);
			}
		}

		public void resetRenderTarget()
		{
			m_rcGraphicsDevice.SetRenderTarget(null);
		}

		public Texture2D getTexture_r()
		{
			return (m_cRenderTarget);
		}


		// Getter/Setter.
		public Int32 s32w
		{
			get { return m_s32w; }
		}
		public Int32 s32h
		{
			get { return m_s32h; }
		}

		public Texture2D getTexture
		{
			get { return m_cRenderTarget; }
		}	

		public Color sBgColor
		{
			get { return m_sBgColor; }
			set { m_sBgColor = value; }
		}
	}
}
