/*
 * Gives objects a numbered mode they step through inside the game loop. Each instance adds itself
 * to the game's component list when constructed and keeps shared system and graphics-device
 * references. It exposes a mode counter that subclasses advance or set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace cyviLix
{
    //--------------------------------------------------
    // タスク風に処理を実装できる
    // ※GameComponentだけどコンポーネントの機能は使用しない
    //--------------------------------------------------
    public class clskLikeTask_GameComponent : GameComponent
	{
        protected GraphicsDevice m_rcGraphicsDevice;
        protected clskSys m_rcSys;

        protected UInt32 m_eTaskMode;


        //--------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------
        public clskLikeTask_GameComponent(int s32GameComponentsPrio_updateI) : base(clskSys.RS().cGame)
        {
            // clskSys.RS() must already hold the game, because both the base call and the
            // registration use it.
            m_rcSys = clskSys.RS();
            m_rcGraphicsDevice = m_rcSys.cGraphicsDevice;


            m_rcSys.cGame.Components.Add(this);
            // The given priority decides this component's place in the game's update order.
            UpdateOrder = s32GameComponentsPrio_updateI;
        }


        //--------------------------------------------------
        // Removeの独自版
        //--------------------------------------------------
        public virtual void remove()
        {
            // Disposes first, then leaves the game's component list.
            Dispose();
            clskSys.RS().cGame.Components.Remove(this);
        }

        protected UInt32 eTaskMode
        {
            set { m_eTaskMode = value; }
            get { return (m_eTaskMode); }
        }

        public void addTaskMode()
        {
            // Advances to the next mode; setTaskMode jumps to any value instead.
            m_eTaskMode++;
        }
        public void setTaskMode(UInt32 iI)
        {
            m_eTaskMode = iI;
        }
	}
}
