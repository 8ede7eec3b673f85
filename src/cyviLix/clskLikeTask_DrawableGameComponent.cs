///============================================================================
/// DrawableGameComponentの、elopに都合のいい物。
///============================================================================
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace cyviLix
{
/// <summary>
/// Base for screens and overlays that run as XNA components. The constructor registers the object
/// with the game, so it starts updating and drawing at once; remove undoes that.
/// </summary>
public class clskLikeTask_DrawableGameComponent : DrawableGameComponent
{
	///========================================================
	/// メソッド：init,del,公開 
	///========================================================
	public clskLikeTask_DrawableGameComponent( int s32GameComponentsPrio_updateI, int s32GameComponentsPrio_drawI ) : base( clskSys.RS().cGame )
	{
		//--- sys ---
		m_rcSys = clskSys.RS();
		m_rcGraphicsDevice = m_rcSys.cGraphicsDevice;
		
		//--- 優先度 ---
		m_rcSys.cGame.Components.Add( this );
		// Lower orders run first, in both the update pass and the draw pass.
		UpdateOrder = s32GameComponentsPrio_updateI;
		DrawOrder = s32GameComponentsPrio_drawI;
	}
	public virtual void remove()
	{
		// Disposes and then unregisters, so the component stops receiving Update and Draw calls.
		Dispose();
		clskSys.RS().cGame.Components.Remove( this );
	}

	/// <summary>
	/// Counter a subclass can use to step through its own phases: addTaskMode moves to the next
	/// phase and setTaskMode jumps to a given one.
	/// </summary>
	public void addTaskMode() {
		m_eTaskMode ++;
	}
	public void setTaskMode(uint iI) {
		m_eTaskMode = iI;
	}


	///========================================================
	/// プロパティ
	///========================================================
	protected uint eTaskMode
	{
		get {
			return m_eTaskMode;
		}
		set {
			m_eTaskMode = value;
		}
	}


	///========================================================
	/// プライベート変数
	///========================================================
	protected GraphicsDevice m_rcGraphicsDevice;
	protected clskSys m_rcSys;
	protected uint m_eTaskMode;
}
}
