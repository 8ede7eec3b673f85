/*
 * Describes one kind of block: a type code, a bit set of state flags, and one to four content
 * asset names, each paired with a slot for a loaded clsBlocks animation frame. The constructor
 * that runs fixes how many names there are and gives each name an empty slot. create() fills the
 * slots. Slot 0 is first borrowed from any entry in the world editor's ocBlockInfos list that has
 * already loaded the same first file name; any slot still empty is then loaded through the game's
 * content manager. create() must run before m_ocBlocks_anims is read, as clsMapChip does when it
 * takes slot 0.
 */
using System;

namespace aVoxelAct
{
    public class clsBlockInfo
    {
        // [ 定数  ]
        // BlockState
        public const uint BS___NONE               = 0;
                                                    
        /// <summary>
        /// Each flag is a single bit of a uint, so several can be OR-ed into one block state. For
        /// example, 0x000001 &lt;&lt; 1 is 2 and 0x000001 &lt;&lt; 26 is 0x4000000, both inside 32
        /// bits.
        /// </summary>
        public const uint BS___HIT                = 0x000001 << 1;
        public const uint BS___GET                = 0x000001 << 2;
        /// <summary>
        /// Equal to BS___NONE. It adds no bit when OR-ed in, so this state is the absence of flags
        /// rather than a bit of its own.
        /// </summary>
        public const uint BS___WALK               = 0x000000;  // clsMapChipEachBlockStateCollisionBind

        public const uint BS___ADD_COIN_10        = 0x000001 << 5;
        public const uint BS___ADD_COIN_50        = 0x000001 << 6;
        public const uint BS___ADD_COIN_100       = 0x000001 << 7;

        public const uint BS___GRIP               = 0x000001 << 8;
        public const uint BS___RETURN             = 0x000001 << 9;
        public const uint BS___HEAD_DEAD          = 0x000001 << 10;// 頭を叩いて倒す
        public const uint BS___X_AXIS             = 0x000001 << 11;// f32HitHeight等軸修正が要る

        public const uint BS___KABE               = 0x000001 << 12;// つかめるのは頭か、つんけん
        public const uint BS___HOLD               = 0x000001 << 13;// 持たれ状態も、つかむ状態も両方(clsActionで加味)

        public const uint BS___DAMAGE_LRD         = 0x000001 << 14;
        public const uint BS___DAMAGE_U           = 0x000001 << 15;
        /// <summary>
        /// Mask of both damage bits: 0x4000 | 0x8000 = 0xC000.
        /// </summary>
        public const uint BS___DAMAGE = BS___DAMAGE_LRD | BS___DAMAGE_U;

        public const uint BS___WATER              = 0x000001 << 16;
        public const uint BS___ALPHA              = 0x000001 << 17;

        public const uint BS___MELEE              = 0x000001 << 18;// つかめない状態変化のためのﾌﾗｸﾞ
                                                    
        public const uint BS___WALK_INF           = 0x000001 << 19;// 移動制限なしＢ

        // これはshape⇔blockInfoの設定だが
        public const uint BS___MANUAL             = 0x000001 << 20;// 初期終了は、Game側でセット、、

        public const uint BS___ENEMY              = 0x000001 << 21;

        public const uint BS___ADD_FIRE           = 0x000001 << 22;
        public const uint BS___UPDATE_EQ_RENDER   = 0x000001 << 23;  // ＥＱの状態(小さいとか大きとか)を表現する
        public const uint BS___ADD_BOX_FIX        = 0x000001 << 24;

        public const uint BS___ADD_COG_TAG        = 0x000001 << 25;
        public const uint BS___ADD_RAINBOW        = 0x000001 << 26;

        // [ メンバフィールド  ]
        public enum enmBlockType
        {
            /// <summary>
            /// BT___NONE takes 0 implicitly. The other values are spaced by range: objects below
            /// 1000, items from 1000, ladder, rope and floor pieces from 2000, enemies from 10000,
            /// and the manual entries from 99999.
            /// </summary>
            BT___NONE,
                                         
            // オブジェクト(10桁目で区別したほうがいいか？        
            BT___OBJ_BOX_0 = 10,           // getOrHitで分けるべきかも
            BT___OBJ_BOX_1 = 11,           // getOrHitで分けるべきかも

            BT___OBJ_BOX_FIX_0 = 20,
            BT___OBJ_BOX_HOLDABLE_FIX_0 = 21,  // 持てる

            BT___OBJ_BOX_CLEAR_0 = 30,

            BT___OBJ_BOX_FREEZER_0 = 40,
            BT___OBJ_BOX_TOGE_0 = 50,
            BT___OBJ_BOX_TOGE_1 = 51,
            BT___OBJ_BOX_TOGE_2 = 52,
            BT___OBJ_FIRE_0 = 60,
            BT___OBJ_FIRE_BALL_0 = 61,

            BT___OBJ_WATER_0 = 70,
            BT___OBJ_WATER_1 = 71,
            BT___OBJ_WATER_2 = 72,
            BT___OBJ_WATER_3 = 73,

            BT___OBJ_TREE_0 = 100,
            BT___OBJ_TREE_1 = 101,
            BT___OBJ_TREE_2 = 102,

            BT___OBJ_GRASS_0 = 110,
            BT___OBJ_GRASS_1 = 111,
            BT___OBJ_GRASS_2 = 112,
            BT___OBJ_GRASS_3 = 113,
            BT___OBJ_GRASS_4 = 114,
            BT___OBJ_GRASS_5 = 115,

            BT___OBJ_JUMP_0 = 200,

            BT___OBJ_DOOR_0 = 300,

            BT___OBJ_TREASURE_0 = 400,
            BT___OBJ_TREASURE_1 = 401,
            BT___OBJ_TREASURE_3 = 402,
            BT___OBJ_TREASURE_4 = 403,

            // アイテム
            BT___ITEM_COIN_10  = 1000,
            BT___ITEM_COIN_50  = 1001,
            BT___ITEM_COIN_100 = 1002,
            BT___ITEM_COG_TAG_0 = 1100,
            BT___ITEM_ONIGIRI_0 = 1150,
            BT___ITEM_RAINBOW_0 = 1151,
            BT___ITEM_CHECK_POINT_0 = 1200,
            BT___ITEM_KEY_0         = 1300,
            BT___ITEM_JET_PACK_0    = 1400,

            BT___OBJ_LADDER_0 = 2000,
            BT___OBJ_ROPE_Y_0 = 2100,
            BT___OBJ_ROPE_X_0 = 2101,

            BT___OBJ_YUKA_Y_0 = 2200,

            // enemy
            BT___ENEMY_CHIKINA_0   = 10000,
            BT___ENEMY_FLYNA_0     = 10010,
            BT___ENEMY_TOGENA_0    = 10020,

            BT___ENEMY_GYOGYONA_0  = 10030,

            BT___ENEMY_KILLERDAINA_U_0 = 10040,
            BT___ENEMY_KILLERDAINA_D_0 = 10041,
            BT___ENEMY_KILLERDAINA_R_0 = 10042,
            BT___ENEMY_KILLERDAINA_L_0 = 10043,

            BT___ENEMY_KILLERNA_U_0 = 10050,
            BT___ENEMY_KILLERNA_D_0 = 10051,
            BT___ENEMY_KILLERNA_R_0 = 10052,
            BT___ENEMY_KILLERNA_L_0 = 10053,

            BT___ENEMY_DEKENA_0    = 10100,

            BT___ENEMY_LAST_BOSS_0 = 10500,

            // 特殊な動きを表現(手動要素がないと実装不可能)
            BT___MANUAL_START = 99999, // ここまでは同じ番号が使われている/Start
            BT___MANUAL_B_DASH = 100000,
            BT___MANUAL_KABE = 100001,
            BT___MANUAL_HOLD = 100002,
            BT___MANUAL_JITANDA = 100003,
            BT___MANUAL_2JUMP = 100004,
            BT___MANUAL_MELEE = 100005,
            BT___MANUAL_HEART = 100006,
            BT___MANUAL_BACK = 100007,
            BT___MANUAL_FIN = 100008,     // 威力Ｍａｘ;

        }
        /// <summary>
        /// Holds one asset name per animation slot. Its length of 1 to 4 is set by the constructor
        /// that ran and never changes afterwards.
        /// </summary>
        public readonly String[] m_ocFileNames;
        public readonly enmBlockType m_oeBlockType;
        public readonly uint m_ou32BlockState;
        /// <summary>
        /// Runs parallel to m_ocFileNames: slot k holds the asset loaded from name k. Every slot is
        /// null until create() runs. readonly fixes only the array reference, which is why create()
        /// can still write into its elements.
        /// </summary>
        public readonly clsBlocks[] m_ocBlocks_anims;

        // [ メンバ関数  ]
        public clsBlockInfo(enmBlockType eBlockType, uint u32BlockState, String cName)
        {
            // Single-name form: one name and one empty animation slot.
            m_oeBlockType = eBlockType;

            m_ocFileNames = new String[1];
            m_ocFileNames[0] = cName;
            m_ou32BlockState = u32BlockState;
            m_ocBlocks_anims = new clsBlocks[1];

        }

        /// <summary>
        /// Same as the one-name form, but with two slots kept in name order, so create() loads slot
        /// k from name k.
        /// </summary>
        public clsBlockInfo(enmBlockType eBlockType, uint u32BlockState, String cName0, String cName1)
        {
            m_oeBlockType = eBlockType;

            m_ocFileNames = new String[2];
            m_ocFileNames[0] = cName0;
            m_ocFileNames[1] = cName1;
            m_ou32BlockState = u32BlockState;
            m_ocBlocks_anims = new clsBlocks[2];
        }

        public clsBlockInfo(enmBlockType eBlockType, uint u32BlockState, String cName0, String cName1, String cName2)
        {
            m_oeBlockType = eBlockType;

            m_ocFileNames = new String[3];
            m_ocFileNames[0] = cName0;
            m_ocFileNames[1] = cName1;
            m_ocFileNames[2] = cName2;
            m_ou32BlockState = u32BlockState;
            m_ocBlocks_anims = new clsBlocks[3];
        }

        public clsBlockInfo(enmBlockType eBlockType, uint u32BlockState, String cName0, String cName1, String cName2, String cName3)
        {
            m_oeBlockType = eBlockType;

            m_ocFileNames = new String[4];
            m_ocFileNames[0] = cName0;
            m_ocFileNames[1] = cName1;
            m_ocFileNames[2] = cName2;
            m_ocFileNames[3] = cName3;
            m_ou32BlockState = u32BlockState;
            m_ocBlocks_anims = new clsBlocks[4];
        }


        /// <summary>
        /// Fills every animation slot. Each slot is loaded only if it is still null, so calling
        /// create() again on an entry reloads nothing.
        /// </summary>
        public void create()
        {
            clsGame1 cGame = clsGame1.RS();

            // Index into both arrays. It goes up once per foreach pass, so it covers 0 to Length-1
            // alongside the enumeration.
            Int32 s32No_reUse = 0;

            foreach (clsBlocks rcBlocks in m_ocBlocks_anims)
            {
                // ロード済みのものがあれば、コピー
                if (s32No_reUse == 0)
                {
                    // Only slot 0 can be shared. The scan runs in list order and stops at the
                    // first entry whose slot 0 is already loaded and whose first name matches by
                    // string value. The list holds this entry too, but its own slot 0 is still
                    // null here on a first create(), so the check skips it. Reuse happens only
                    // when the matching entry ran create() earlier.
                    foreach (clsBlockInfo cBlockInfo in clsWorldEditorMgr.RS().ocBlockInfos)
                    {
                        if (cBlockInfo.m_ocBlocks_anims[0] != null && 
                            this.m_ocFileNames[0] == cBlockInfo.m_ocFileNames[0])
                        {
                            // Copies the reference, so both entries point at one clsBlocks. For
                            // example, two entries whose first name is the same asset end up with
                            // the same object in slot 0.
                            m_ocBlocks_anims[0] = cBlockInfo.m_ocBlocks_anims[0];
                            break;
                        }
                    }
                }

                // ロード前処理を
                if (m_ocBlocks_anims[s32No_reUse] == null)
                {
                    // Reached for slot 0 only when no earlier entry shared it, and for every slot
                    // above 0.
                    m_ocBlocks_anims[s32No_reUse] = cGame.Content.Load<clsBlocks>(m_ocFileNames[s32No_reUse]);
                }

                ++s32No_reUse;
            }


        }


    }
}
