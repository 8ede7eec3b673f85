/*
 * Runs a pad-driven debug overlay as a singleton: update reads the pad and moves a set of cursors,
 * and render draws frames and menu rows from those same cursors. The main cursor picks nothing, a
 * CPU/GPU panel or the menu. Inside the menu, control passes from the top list to a detail list
 * and then to an edit mode run by the chosen detail's delegate. That delegate is called only from
 * renderDetail, and it returns its item count, which later updates use as the edit cursor's range.
 * A quick button cycles hide modes and, held for a second, resets all cursors.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace cyviLix
{
    public class clskDebugMenu : clskLikeTask
    {
        public clskDebugMenu()
        {
            // The last constructed instance becomes the one RS returns. RS passes the null check
            // to SUPER_ASSERT before returning it.
            t_DebugMenu = this;
        }

        private static clskDebugMenu t_DebugMenu;      //シングルトンインスタンス.
        public static clskDebugMenu RS() { clskMisc.SUPER_ASSERT(t_DebugMenu != null, 1414822038, "... not exsit Singleton"); return (t_DebugMenu); }

        //----------------------------------------------------------------
        private const Int32 LIST_CAPACITY = (16);

        // パッドのビット.
        private const UInt32 PAD_DIR_UP = clskPad.P_UP;
        private const UInt32 PAD_DIR_DOWN = clskPad.P_DOWN;
        private const UInt32 PAD_DIR_RIGHT = clskPad.P_RIGHT;
        private const UInt32 PAD_DIR_LEFT = clskPad.P_LEFT;
        private const UInt32 PAD_BTN_QUICK = clskPad.P_L3;
        private const UInt32 PAD_BTN_FINE = clskPad.P_L1;

        // メニューのカーソル.
        enum enmCursor
        {
            /// <summary>
            /// updateMainMenu steps this value with += 1 and -= 1, so the left and right buttons
            /// visit NONE, CPU_GPU and MAIN_MENU in this order; CS___MAX only marks the upper end.
            /// </summary>
            CS___NONE = 0,           //なし.
            CS___CPU_GPU,            //CPU/GPU監視.
            CS___MAIN_MENU,          //メインメニュー.

            CS___MAX,
        }

        public enum enmQuickTrig
        {
            /// <summary>
            /// The quick button steps through these in order. DRAW_ONLY and OFF stop update from
            /// moving any cursor, and OFF also makes render return before the menu is drawn.
            /// </summary>
            QT___NONE = 0,
            QT___DRAW_ONLY,     //デバッグ表示のみ.
            QT___OFF,
            QT___MAX,
        }

        private enmCursor m_eCursor;        //カーソルの状態.  

        private enmQuickTrig m_eQuickTrig;   //表示しないトリガーかどうか.
        /// <summary>
        /// Grows by f32ElapsedSec_update while the quick button is held and is zeroed when it is
        /// released; reaching 1.0 calls reinit.
        /// </summary>
        private float m_f32QuickSec;          //上ボタン長押し時間.

        private List<String> m_List_top = new List<string>(LIST_CAPACITY);    //トップ.

        private List<clskTopMenu> m_TopMenuList = new List<clskTopMenu>(LIST_CAPACITY);

        /// <summary>
        /// All cursors use -1 for nothing selected. The top cursor only moves while no detail list
        /// is open, which keeps m_TopMenuList[m_s32TopMemuCursor] valid whenever the detail cursor
        /// is 0 or more.
        /// </summary>
        private Int32 m_s32TopMemuCursor = -1;           //トップメニュー.
        private Int32 m_s32DetailMemuCursor = -1;      //詳細メニュー.
        /// <summary>
        /// Holds the detail cursor from the previous update; a value of -1 makes updateDetailMenu
        /// skip pad input once after a detail list opens.
        /// </summary>
        private Int32 m_s32DetailMemuCursor_old = -1;    //直前の詳細メニュー.
        /// <summary>
        /// Only ever set to 0 (edit mode) or -1 in this class.
        /// </summary>
        private Int32 m_s32DetailUpdateCursor = -1;    //更新モード選択カーソル（この状態でデバッグカーソルは描画しない）.

        private Int32 m_s32DelegateCursor = -1;      //デリゲートのカーソル.

        /// <summary>
        /// Written by renderDetail from the delegate's return value; updateDetail limits
        /// m_s32DelegateCursor to the range -1 through this count minus one.
        /// </summary>
        private Int32 m_s32DelegateCursorNum;       //デリゲートのカーソル数.

        /// <summary>
        /// When true, both update and render return at once.
        /// </summary>
        private bool m_bAllStop = false;     //全てのデバッグ描画を止める.
        public bool bAllStop
        {
            get { return m_bAllStop; }       //trueだったら止めている.
            set { m_bAllStop = value; }
        }

        /// <summary>
        /// True only while the main cursor is on the menu and no quick mode is set.
        /// </summary>
        public bool isActive()
        {
            if (m_eCursor != enmCursor.CS___MAIN_MENU)
            {
                return (false);
            }
            if (m_eQuickTrig != enmQuickTrig.QT___NONE)
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// 項目追加.
        /// </summary>
        public void add(String rcTopNameI, String rcDetailNameI, Delegate_DebugMenu methodDelegateI)
        {
            Int32 ii = m_List_top.IndexOf(rcTopNameI);
            if (ii < 0)
            {
                m_List_top.Add(rcTopNameI);
                m_TopMenuList.Add(new clskTopMenu(ref rcTopNameI, ref rcDetailNameI, methodDelegateI));
            }
            else
            {
                m_TopMenuList[ii].addDetailName(ref rcDetailNameI, methodDelegateI);
            }
        }

        /// <summary>
        /// 項目削除.
        /// </summary>
        public void sub(String rcTopNameI, String rcDetailNameI)
        {
            Int32 ii = m_List_top.IndexOf(rcTopNameI);
            if (ii < 0)
            {
                return;
            }

            m_TopMenuList[ii].getDetailMenuList.RemoveAll(e => e.cName == rcDetailNameI);
            if (m_TopMenuList[ii].getDetailCount == 0)
            {
                m_List_top.RemoveAt(ii);
                m_TopMenuList.RemoveAt(ii);
            }

            // The menu cursors go back to their start; the main cursor and the quick mode stay.
            enmCursor eCursor = m_eCursor;
            enmQuickTrig eQuickTrig = m_eQuickTrig;
            reinit();
            m_eCursor = eCursor;
            m_eQuickTrig = eQuickTrig;
        }


        private void updateMainMenu()
        {
            // Leaving NONE in either direction first calls reinit, so the menu always opens with
            // every cursor at -1.
            if (clskPeripheral.RS().cPadM.trig(PAD_DIR_RIGHT) == true)
            {
                if (m_eCursor == enmCursor.CS___NONE)
                {
                    reinit();
                }

                m_eCursor += 1;
            }
            else
            if (clskPeripheral.RS().cPadM.trig(PAD_DIR_LEFT) == true)
            {
                if (m_eCursor == enmCursor.CS___NONE)
                {
                    reinit();
                }

                m_eCursor -= 1;
            }
            // Range is NONE to MAIN_MENU (CS___MAX - 1). Example: from CS___NONE (0), pressing
            // right gives CS___CPU_GPU (1).
            clskMisc.limitLoop<enmCursor>(ref m_eCursor, enmCursor.CS___NONE, (enmCursor.CS___MAX - 1));
        }

        private void updateTopMenu()
        {
            if (m_s32DetailMemuCursor == -1)
            {//詳細メニューを開いていない.

                if (clskPeripheral.RS().cPadM.trig(PAD_DIR_DOWN) == true)
                {
                    m_s32TopMemuCursor += 1;
                }
                else
                if (clskPeripheral.RS().cPadM.trig(PAD_DIR_UP) == true)
                {
                    m_s32TopMemuCursor -= 1;
                }
                // Range is -1 to Count - 1. With three top entries the cursor covers -1, 0, 1 and
                // 2; with an empty list it covers only -1.
                clskMisc.limitLoop<Int32>(ref m_s32TopMemuCursor, -1, (m_TopMenuList.Count - 1));
            }

            if (0 <= m_s32TopMemuCursor)
            {//有効である.
                // Right opens the selected entry's detail list at 0 and sets the old cursor to -1,
                // so updateDetailMenu ignores the pad for that update.
                if ((m_s32DetailMemuCursor == -1) && (clskPeripheral.RS().cPadM.trig(PAD_DIR_RIGHT) == true))
                {//選択.

                    m_s32DetailMemuCursor_old = (-1);
                    m_s32DetailMemuCursor = (0);

                }
                else
                if ((m_s32DetailUpdateCursor == -1) && (clskPeripheral.RS().cPadM.trig(PAD_DIR_LEFT) == true))
                {//バック.
                    // Left closes the detail list only when not in edit mode, which leaves left to
                    // updateDetail while editing.
                    m_s32DetailMemuCursor = -1;
                }
            }
        }

        private void updateDetailMenu()
        {

            // Returns after copying the current cursor into the old one. In the same update that
            // opened the list, this stops the Right press that opened it from also selecting edit
            // mode.
            if ((m_s32DetailMemuCursor_old == -1) || (m_s32DetailMemuCursor == -1) || (0 <= m_s32DetailUpdateCursor))
            {//直前の状態が詳細メニューを開いていない or 詳細を開いていない　もしくは　更新対象を選択中.
                m_s32DetailMemuCursor_old = (m_s32DetailMemuCursor);
                return;
            }


            if (clskPeripheral.RS().cPadM.trig(PAD_DIR_UP) == true)
            {
                m_s32DetailMemuCursor -= 1;
            }
            else
            if (clskPeripheral.RS().cPadM.trig(PAD_DIR_DOWN) == true)
            {
                m_s32DetailMemuCursor += 1;
            }

            // The top cursor is 0 or more here, because the detail cursor is only set while it is.
            // The range is 0 to getDetailCount - 1.
            clskTopMenu cTopMenu = m_TopMenuList[m_s32TopMemuCursor];
            clskMisc.limitLoop<Int32>(ref m_s32DetailMemuCursor, 0, cTopMenu.getDetailCount - 1);


            if (clskPeripheral.RS().cPadM.trig(PAD_DIR_RIGHT) == true)
            {//選択.
                // Enters edit mode; from here updateDetailMenu returns early and updateDetail
                // takes the pad.
                m_s32DetailUpdateCursor = 0;
            }
        }

        private void updateDetail()
        {
            if (m_s32DetailUpdateCursor == -1)
            {//更新の選択をしていない.
                return;
            }
            else
            if (m_s32DelegateCursor == -1)
            {
                // Left backs out of edit mode only while the delegate cursor is -1; at 0 or more,
                // Up must first bring it back to -1.
                if (clskPeripheral.RS().cPadM.trig(PAD_DIR_LEFT) == true)
                {//バック.
                    m_s32DetailUpdateCursor = (-1);
                    return;
                }
            }


            if (clskPeripheral.RS().cPadM.trig(PAD_DIR_UP) == true)
            {
                m_s32DelegateCursor--;
            }
            else
            if (clskPeripheral.RS().cPadM.trig(PAD_DIR_DOWN) == true)
            {
                m_s32DelegateCursor++;
            }

            // Range is -1 to m_s32DelegateCursorNum - 1. Example: a delegate that returned 3
            // allows -1, 0, 1 and 2; before any renderDetail the count is 0 and only -1 is
            // allowed.
            clskMisc.limitLoop<Int32>(ref m_s32DelegateCursor, -1, m_s32DelegateCursorNum - 1);
        }


        /// <summary>
        /// Returns every cursor and the quick mode to their starting values. m_f32QuickSec is left
        /// as it is, so while the quick button stays held past one second, reinit runs on every
        /// update.
        /// </summary>
        public void reinit()
        {
            m_eCursor = enmCursor.CS___NONE;
            m_eQuickTrig = enmQuickTrig.QT___NONE;

            m_s32TopMemuCursor = -1;
            m_s32DetailMemuCursor = -1;
            m_s32DetailMemuCursor_old = -1;
            m_s32DetailUpdateCursor = -1;

            m_s32DelegateCursor = -1;

            m_s32DelegateCursorNum = 0;
        }



        public void update()
        {
            if (m_bAllStop == true)
            {
                return;
            }
            //----------.

            if (clskPeripheral.RS().cPadM.beta(PAD_BTN_QUICK) == true)
            {
                m_f32QuickSec += clskSys.RS().f32ElapsedSec_update;
                if ((1.0f) <= m_f32QuickSec)
                {//限界モード初期化.
                    reinit();
                }
            }
            else
            {
                m_f32QuickSec = ((0.0f));
            }

            // Each trigger moves one step from NONE to DRAW_ONLY to OFF, with limitLoop given the
            // range NONE to OFF.
            if (clskPeripheral.RS().cPadM.trig(PAD_BTN_QUICK) == true)
            {
                m_eQuickTrig += 1;
                clskMisc.limitLoop<enmQuickTrig>(ref m_eQuickTrig, enmQuickTrig.QT___NONE, (enmQuickTrig.QT___MAX - 1));
            }

            // Any quick mode, including one set by the lines just above, freezes menu input for
            // this update.
            if (m_eQuickTrig != enmQuickTrig.QT___NONE)
            {
                return;
            }


            switch (m_eCursor)
            {
                case enmCursor.CS___NONE:
                    {
                        updateMainMenu();
                        return;
                    }

                case enmCursor.CS___CPU_GPU:
                    {
                        updateMainMenu();
                        return;
                    }

                case enmCursor.CS___MAIN_MENU:
                    {
                        updateTopMenu();
                        updateDetailMenu();

                        updateDetail();

                        // Left and right change the main cursor only while no top entry is
                        // selected, since inside the menu they open and close lists.
                        if (m_s32TopMemuCursor == -1)
                        {
                            updateMainMenu();
                        }
                        return;
                    }
            }

        }

        public void renderTopMenu(Int32 s32x, Int32 s32y)
        {
            //タイトル.
            if (m_s32DetailMemuCursor == -1)
            {
                clskMisc.DPC(Color.Red);
            }
            else
            {
                clskMisc.DPC(Color.Gray);
            }

            Int32 ii = 0;
            foreach (clskTopMenu c in m_TopMenuList)
            {
                // The index is compared before it increments, so entry 0 is highlighted when the
                // cursor is 0 and no entry is highlighted when it is -1.
                if (ii++ == m_s32TopMemuCursor)
                {
                    clskMisc.DPC(Color.Cyan);
                }
                else
                {
                    clskMisc.DPC(Color.Gray);
                }
            }
        }

        public void renderDetailMenu(Int32 s32x, Int32 s32y)
        {
            if (m_s32TopMemuCursor == -1)
            {
                return;
            }

            clskTopMenu cTopMenu = m_TopMenuList[m_s32TopMemuCursor];

            List<clskDetailMenu> cDetailMenuList = cTopMenu.getDetailMenuList;

            Int32 ii = 0;
            foreach (clskDetailMenu e in cDetailMenuList)
            {
                if (ii++ == m_s32DetailMemuCursor)
                {
                    clskMisc.DPC(Color.Cyan);
                }
                else
                {
                    clskMisc.DPC(Color.Gray);
                }
            }

            if (m_s32DetailMemuCursor == -1)
            {
                return;
            }
            else
            if (0 <= m_s32DetailUpdateCursor)
            {
                // Gray while in edit mode, red while browsing the detail list.
                clskMisc.DPC(Color.Gray);
            }
            else
            {
                clskMisc.DPC(Color.Red);
            }
        }


        /// <summary>
        /// Draws the selected detail through its delegate. This is the only place the delegate runs
        /// and the only place m_s32DelegateCursorNum is refreshed.
        /// </summary>
        public void renderDetail(Int32 s32x, Int32 s32y)
        {
            if (m_s32DetailMemuCursor == -1)
            {
                return;
            }

            clskTopMenu cTopMenu;
            cTopMenu = m_TopMenuList[m_s32TopMemuCursor];

            clskDetailMenu cDetailMenu;
            cDetailMenu = cTopMenu.getDetailMenuList[m_s32DetailMemuCursor];

            if (0 <= m_s32DetailUpdateCursor)
            {
                clskMisc.DPC(Color.Red);
            }
            else
            {
                clskMisc.DPC(Color.Gray);
            }

            //数値.
            s32y += m_TopMenuList.Count + 1;

            if (0 <= m_s32DetailUpdateCursor)
            {
                clskMisc.DPC(Color.White);
            }
            else
            {
                clskMisc.DPC(Color.Gray);
            }
            // The step factor is 1.0 normally and 10.0 while the fine button is held. The delegate
            // gets it along with the edit cursor and a y moved down by the top entry count plus
            // one.
            Single f32Fine = ((1.0f));

            if (clskPeripheral.RS().cPadM.beta(PAD_BTN_FINE) == true)
            {
                f32Fine = ((10.0f));
            }

            // The return value sets the range that updateDetail allows on the following updates.
            m_s32DelegateCursorNum = cDetailMenu.cDelegate(s32x, s32y, m_s32DelegateCursor, f32Fine);

            if (0 <= m_s32DetailUpdateCursor)
            {
                clskMisc.DPC(Color.Red);
            }
        }


        public void renderCpuGpu(ref Int32 s32x, ref Int32 s32y)
        {
            // Because y is passed by ref, the two extra rows carry into the y given to the menu
            // renderers called after this.
            s32y += 2;       //スペース.
        }

        public void render()
        {
            if (m_bAllStop == true)
            {
                return;
            }
            //--------------------

            Int32 s32x = 4;
            Int32 s32y = 2;

            // DRAW_ONLY passes Color.Red to DPC when bTonTon is set and then goes on to draw the
            // menu. OFF does the same but returns at once, so DPI is skipped too.
            switch (m_eQuickTrig)
            {
                case enmQuickTrig.QT___DRAW_ONLY:
                    {
                        if (clskSys.RS().bTonTon == true)
                        {
                            clskMisc.DPC(Color.Red);
                        }
                    }
                    break;

                case enmQuickTrig.QT___OFF:
                    {
                        if (clskSys.RS().bTonTon == true)
                        {
                            clskMisc.DPC(Color.Red);
                        }
                        return;
                    }
            }

            clskMisc.DPC(Color.White);
            switch (m_eCursor)
            {
                case enmCursor.CS___CPU_GPU:
                    { //CPU_GPUカウンタ.
                        clskRender2d.RS().renderAkawaku(10,20,510,110);

                        renderCpuGpu(ref s32x, ref s32y);
                        break;
                    }

                case enmCursor.CS___MAIN_MENU:
                    { //メインメニュー.
                        // Uses the same origin as the CPU/GPU panel frame, with a larger size.
                        clskRender2d.RS().renderAkawaku(10, 20, 500, 800);

                        renderCpuGpu(ref s32x, ref s32y);

                        renderTopMenu(s32x, s32y);
                        renderDetailMenu(s32x, s32y);
                        renderDetail(s32x, s32y);
                        break;
                    }

                case enmCursor.CS___NONE:
                    {//なし.
                    }
                    break;
            }

            clskMisc.DPI();
        }

        public enmQuickTrig eQuickTrig
        {
            get { return m_eQuickTrig; }
            // Lets other code set a quick mode directly; any value other than QT___NONE stops
            // update from moving cursors.
            set { m_eQuickTrig = value; }
        }
    }
}
