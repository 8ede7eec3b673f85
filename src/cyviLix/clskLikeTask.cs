/*
 * Base for plain task objects that are not XNA components. The constructor caches the system
 * singleton and its graphics device for subclasses. A task-mode counter lets a subclass step
 * through its own phases with addTaskMode or jump to one with setTaskMode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace cyviLix
{
public class clskLikeTask
{
	//=======================================================================
	/// メソッド：init,del
	//=======================================================================
	public clskLikeTask()
	{
		//--- sys ---
		m_rcSys = clskSys.RS();
		m_rcGraphicsDevice = m_rcSys.cGraphicsDevice;
	}



	//=======================================================================
	/// メソッド：公開
	//=======================================================================
	public void addTaskMode() {
		// The counter is a uint, so it wraps to 0 after uint.MaxValue in the default unchecked
		// context.
		m_eTaskMode++;
	}
	public void setTaskMode(uint iI) {
		m_eTaskMode = iI;
	}


	//=======================================================================
	/// プロパティ
	//=======================================================================
	protected uint eTaskMode {
		get {
			return m_eTaskMode;
		}
		set {
			m_eTaskMode = value;
		}
	}



	//=======================================================================
	/// プライベート変数
	//=======================================================================
	protected GraphicsDevice m_rcGraphicsDevice;
	protected clskSys m_rcSys;
	protected uint m_eTaskMode;
}
}
