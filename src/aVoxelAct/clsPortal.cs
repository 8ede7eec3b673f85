/*
 * Plain data holder for one portal: a number, start and end points, a map-chip handle, the chip
 * objects to act on and an active flag. The constructor copies both positions by value, since
 * Vector3 is a struct, and leaves m_bActive at false.
 */
using System.Collections.Generic;
using cyviLix;
using Microsoft.Xna.Framework;

namespace aVoxelAct
{
    public class clsPortal
    {
        #region フィールド
        public Vector3 m_sPos_start;
        public Vector3 m_sPos_end;
        public short m_s16No;
        public short m_s16MapChips;
        //どのマップチップを削除するか(実際に扱うにはm_s16MapChipだけじゃ無理)
        public List<clsMapChip> m_cMapChips_list = new List<clsMapChip>(512);
        public bool m_bActive;

        #endregion
        #region パブリックメソッド
        /// <summary>
        /// レベルでポータル番号を扱うようにしたいので引数はポータル番号で統一
        /// </summary>
        /// <param name="s16No">ポータル番号</param>
        /// <param name="rsPos_start">ポータル開始座標</param>
        /// <param name="rsPos_end">ポータル終了座標</param>
        /// <param name="s16MapChips">処理対象のマップチップのハンドル</param>
        public clsPortal(short s16No, ref Vector3 rsPos_start, ref Vector3 rsPos_end, short s16MapChips)
        {
            m_s16No = s16No;
            m_sPos_start = rsPos_start;
            m_sPos_end = rsPos_end;
            m_s16MapChips = s16MapChips;
        }
        #endregion
        #region プロパティ
        #endregion

    }
}
