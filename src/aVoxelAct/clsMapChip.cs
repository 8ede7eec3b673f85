/*
 * Represents one placed block in the world: its position, its world matrix, an index into the
 * world editor's ocBlockInfos table, and a runtime state bit set along with a snapshot of the
 * previous state and position. Every constructor ends in construct(). That method sets the
 * translation matrix, copies the current values into the old ones, resolves the block info by
 * index, takes that info's first animation slot as m_cBlocks, and draws a unique m_s32No from the
 * static counter. Equality and hashing rest only on m_s32No. CompareTo sorts chips by descending
 * Y, then ascending X.
 */
using System;
using Microsoft.Xna.Framework;

using cyviLix;

namespace aVoxelAct
{
    public class clsMapChip:
        IComparable
    {
        // [ 共有メンバフィールド  ]
        // 静的動的変数
        public static int t_s32No;

        // 定数項目
        public Int32 m_s32No;

        // MapEditor
        public Vector3 m_sPos;
        /// <summary>
        /// Written together with m_eState_old by updateOldState(). Comparing it with m_sPos shows
        /// the change since the last snapshot.
        /// </summary>
        public Vector3 m_sPos_old;  // LastPosition
        public Int32 m_s32BlockInfoNo;
        public clsBlockInfo m_orcBlockInfo;
        public Matrix m_sWorldMatrix;
        public Boolean m_bVisible_update;
        public Boolean m_bVisible_render;
        public clsBlocks m_cBlocks;

        // GameSystem
        public float m_f32Move;
        public float m_of32MoveParam;
        public float m_f32Value;
        public UInt32 m_eState;
        public UInt32 m_eState_old;

        // [ コンストラクタ デストラクタ  ]
        public clsMapChip(ref Vector3 rsPos, Int32 s32BlockInfoNo, float of32MoveParam)
        {
            // 持ち上げる＝初期化
            m_of32MoveParam = of32MoveParam;
        
            m_s32BlockInfoNo = s32BlockInfoNo;

            construct(ref rsPos);
        }

        public clsMapChip(ref Vector3 rsPos, clsBlockInfo.enmBlockType eBlockType)
        {
            // clsBlockInfoから種類で決める
            Int32 i = 0;
            // The first match wins. If several entries share this type and differ only in state
            // flags, the lowest index is chosen; the type-and-state constructor picks a specific
            // one. If none matches, i ends equal to Length, the assert is given false, and
            // m_s32BlockInfoNo keeps its default of 0.
            foreach (clsBlockInfo cBlockInfo in clsWorldEditorMgr.RS().ocBlockInfos)
            {
                if (cBlockInfo.m_oeBlockType == eBlockType)
                {
                    m_s32BlockInfoNo = i;
                    break;
                }
                i++;
            }
            clskMisc.SUPER_ASSERT( i < clsWorldEditorMgr.RS().ocBlockInfos.Length 
                ,593840248
                ,"length err");

            construct(ref rsPos);
        }

        public clsMapChip(ref Vector3 rsPos
                         ,clsBlockInfo.enmBlockType eBlockType
                         ,UInt32 u32BlockState
                         ,float of32MoveParam)
        {
            // 持ち上げる＝初期化
            m_of32MoveParam = of32MoveParam;

            // clsBlockInfoから種類で決める
            Int32 i = 0;
            foreach (clsBlockInfo cBlockInfo in clsWorldEditorMgr.RS().ocBlockInfos)
            {
                // The state must be equal, not a subset. For example, an entry registered with
                // BS___HIT | BS___GET (0x6) matches only when 0x6 is passed, not 2.
                if (cBlockInfo.m_oeBlockType == eBlockType && 
                    cBlockInfo.m_ou32BlockState == u32BlockState)
                {
                    m_s32BlockInfoNo = i;
                    break;
                }
                i++;
            }
            clskMisc.SUPER_ASSERT(i < clsWorldEditorMgr.RS().ocBlockInfos.Length
                , 593840249
                , "length err");

            construct(ref rsPos);
        }

        /// <summary>
        /// Copies only the move parameter, the block info index and the position. m_eState,
        /// m_f32Move and m_f32Value start at their defaults, and a new m_s32No is drawn, so the
        /// copy compares unequal to its source.
        /// </summary>
        public clsMapChip(clsMapChip rcMapChip)
        {
            // 持ち上げる＝初期化
            m_of32MoveParam = rcMapChip.m_of32MoveParam;

            m_s32BlockInfoNo = rcMapChip.m_s32BlockInfoNo;
            construct(ref rcMapChip.m_sPos);
        }

        private void construct(ref Vector3 rsPos)
        {
            // This must run before updateOldState(): it sets m_sPos, which is then copied into
            // m_sPos_old, so the first comparison sees no movement.
            updateWorldMatrix(ref rsPos);
            updateOldState();   // 必須

            m_orcBlockInfo = clsWorldEditorMgr.RS().ocBlockInfos[ m_s32BlockInfoNo ];
            clskMisc.SUPER_ASSERT((m_s32BlockInfoNo < clsWorldEditorMgr.RS().ocBlockInfos.Length), 307796353, "clsBlockInfos error");

            // The reference is captured now. If the block info's create() has not run yet, this is
            // null, and nothing here refreshes it later.
            m_cBlocks = m_orcBlockInfo.m_ocBlocks_anims[0];  // MapXmlEditorでは要らない
            m_s32No = t_s32No++;
        }

        // [ オーバーライド  ]
        public static bool operator == (clsMapChip sL, clsMapChip sR)
        {
            // The casts to object keep these null checks from calling this operator again. Both
            // null gives true, one null gives false, and otherwise the numbers are compared, e.g.
            // chips numbered 4 and 4 give true.
            if ((object)sR == null)
            {
                if ((object)sL == null) { return true; }
                else            { return false; }
            }
            else if ((object)sL != null && sL.m_s32No == sR.m_s32No) 
            {
                return true; 
            }
            return false;
        }

        public static bool operator != (clsMapChip sL, clsMapChip sR)
        { 
            return !(sL == sR);
        }

        public override bool Equals(object o)
        {
            // A null argument becomes a null reference and yields false through ==. A non-chip
            // argument throws at this cast.
            clsMapChip cMapChip = (clsMapChip)o;
            return (this == cMapChip);
        }

        public override int GetHashCode()
        {
            // Consistent with ==, since both rely only on m_s32No.
            return this.m_s32No;
        }

        // 降順にする
        public int CompareTo(object other)
        {
            // Higher Y sorts first. With equal Y, lower X sorts first, and equal Y and X return 0
            // whatever Z is. For example, a chip at Y 7 versus one at Y 5 returns -1, so it comes
            // first. Y is compared with exact float equality.
            clsMapChip cMapChip = (clsMapChip)other;

            // y はマップチップ単位で＝の場合がある
            Vector3 sPos = cMapChip.m_sPos;

            if (this.m_sPos.Y == sPos.Y)
            {
                if (this.m_sPos.X < sPos.X)
                {
                    return -1;
                }
                else if (sPos.X < this.m_sPos.X)
                {
                    return 1;
                }
            }
            else
            {
                if (this.m_sPos.Y < sPos.Y)
                {
                    return 1;    // 降順にするためここも逆
                }
                else if (sPos.Y < this.m_sPos.Y)
                {
                    return -1;   // 降順にするためここも逆
                }
                
            }

            return 0;
        }

        // [ メンバ関数  ]
        public void updateWorldMatrix()
        {
            // Rebuilds the matrix from the current m_sPos, for use after m_sPos has been changed
            // directly.
            m_sWorldMatrix = Matrix.CreateTranslation(this.m_sPos);
        }

        public void updateWorldMatrix(ref Vector3 rsPos)
        {
            m_sPos = rsPos;
            m_sWorldMatrix = Matrix.CreateTranslation(this.m_sPos);
        }

        public void updateWorldMatrixRotX(float f32Rot)
        {
            // XNA multiplies row vectors, so the rotation is applied first, about the chip's own
            // origin, and the result is then moved to m_sPos. The angle is in radians, and each
            // call replaces the matrix rather than adding to earlier rotations.
            m_sWorldMatrix = Matrix.CreateRotationX(f32Rot) *
                             Matrix.CreateTranslation(this.m_sPos);
        }

        public void updateWorldMatrixRotY(float f32Rot)
        {
            m_sWorldMatrix = Matrix.CreateRotationY(f32Rot) *
                             Matrix.CreateTranslation(this.m_sPos);
        }

        public void updateWorldMatrixRotZ(float f32Rot)
        {
            m_sWorldMatrix = Matrix.CreateRotationZ(f32Rot) *
                             Matrix.CreateTranslation(this.m_sPos);
        }

        public void setState(UInt32 u32State)
        {
            clskMisc.setBit(ref m_eState, u32State);
        }

        public void resetState(UInt32 u32State)
        {
            clskMisc.resetBit(ref m_eState, u32State);
        }

        public void xorState(UInt32 u32State)
        {
            clskMisc.xorBit(ref m_eState, u32State);
        }

        public Boolean checkState(UInt32 u32State)
        {
            return clskMisc.checkBit_b(m_eState, u32State);
        }

        public Boolean checkStates(UInt32 u32State)
        {
            return clskMisc.checkBits_b(m_eState, u32State);
        }

        public UInt32 getState()
        {
            return m_eState;
        }

        public Boolean checkState_old(UInt32 u32State)
        {
            return clskMisc.checkBit_b(m_eState_old, u32State);
        }

        public UInt32 getState_old()
        {
            return m_eState_old;
        }

        public void updateOldState()
        {
            // After this, checkState_old and getState_old report these values until the next call.
            // Calling it once per update, after any comparisons, keeps them one step behind.
            m_sPos_old = m_sPos;
            m_eState_old = m_eState;
        }
    }
}
