/*
 * Groups detail entries under one top-menu name for the debug menu. The constructor stores the
 * name together with the first detail, so every entry starts with at least one, and addDetailName
 * appends more. getDetailMenuList hands out the list itself, which the menu indexes with its
 * detail cursor; the cursor's range comes from getDetailCount.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace cyviLix
{
    //------------------------------------------------------------------------
    ///デバッグメニューのトップメニュー.
    public class clskTopMenu
    {
        private const Int32 LIST_CAPACITY = (16);

        public clskTopMenu(ref String rcTopNameI, ref String rcDetailNameI, Delegate_DebugMenu methodDelegateI)
        {
            m_cName = rcTopNameI;

            m_DetailMenuList.Add(new clskDetailMenu(ref rcDetailNameI, methodDelegateI));
        }

        public void addDetailName(ref String rcDetailNameI, Delegate_DebugMenu methodDelegateI)
        {
            m_DetailMenuList.Add(new clskDetailMenu(ref rcDetailNameI, methodDelegateI));
        }

        private List<clskDetailMenu> m_DetailMenuList = new List<clskDetailMenu>(LIST_CAPACITY);

        public String cName
        {
            get { return m_cName; }
        }

        public Int32 getDetailCount
        {
            get { return m_DetailMenuList.Count;  }
        }

        public List<clskDetailMenu> getDetailMenuList
        {
            get { return m_DetailMenuList; }
        }

        private String m_cName;
    }
}
