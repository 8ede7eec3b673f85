/*
 * Pairs a detail entry's name with the delegate that renderDetail calls to draw and edit it; the
 * constructor sets both once, and they are only read afterwards.
 */
using Microsoft.Xna.Framework;
using System;

namespace cyviLix
{
    public delegate int Delegate_DebugMenu(int s32x, int s32y, int s32Cursor, float f32Fine);

    public class clskDetailMenu
    {
        public clskDetailMenu(ref String rcDetailNameI, Delegate_DebugMenu methodDelegateI)
        {
            m_cName = rcDetailNameI;

            m_methodDelegate = methodDelegateI;
        }

        public String cName
        {
            get { return m_cName; }
        }

        public Delegate_DebugMenu cDelegate
        {
            get { return m_methodDelegate; }
        }

        private String m_cName;                  //名前.
        private Delegate_DebugMenu m_methodDelegate;     //デリゲート.
    }
}
