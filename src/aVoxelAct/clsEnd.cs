/*
 * End component built with both base values at 2100000000, which places it, as its comment says,
 * at the very back. Update stores the stopwatch's elapsed milliseconds as the CPU time, and Draw
 * calls renderGp before drawing the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using cyviLix;

namespace aVoxelAct
{
	public class clsEnd:clskLikeTask_DrawableGameComponent
	{
		static clsEnd tSingletonInstance;
		clskDebugMenu m_cDebugMenu;

		public clsEnd()
			:base(2100000000, 2100000000)
		{	// エンドクレジットは超奥深く
			tSingletonInstance = this;	// シングルトンインスタンスを設定
		}
		public override sealed void Update(GameTime cGameTimeI)
		{
			base.Update(cGameTimeI);
			// Reading the stopwatch after base.Update makes the figure include this component's
			// own update.
			m_rcSys.f32CpuMilliSec = (float)m_rcSys.cStopwatch.Elapsed.TotalMilliseconds;
		}
		public override sealed void Draw(GameTime cGameTimeI)
		{
			clskMisc.renderGp();
			base.Draw(cGameTimeI);
		}
		public static clsEnd RS()
		{
			clskMisc.SUPER_ASSERT(null != tSingletonInstance, 0x00125466U, "... not exsit Singleton");
			return tSingletonInstance;
		}
		public clskDebugMenu cDebugMenu
		{ get { return m_cDebugMenu; } }
	}
}
