/*
 * Keeps every placed map chip of a level, groups the chips into rectangular portals, and each
 * frame picks the chips near the camera to update, collide against and draw. updateMapChip is the
 * per-frame entry point. It first applies the add and kill queues filled during the previous
 * frame, then gathers the active chips into fixed arrays, then runs each chip's behaviour chosen
 * by its block type. Behaviour code, changeMapChip and getStateMapChip never touch the portal
 * lists directly; they append to m_cMapChip_list_add and m_cMapChip_list_kill, so their changes
 * take effect on the next update. The collision queries and renderMapChip read the arrays and
 * counts left by the most recent gather.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using cyviLix;

namespace aVoxelAct
{
    /// <summary>
    /// Constructing this class registers the instance that RS() returns, caches the shared
    /// managers, creates every block info and loads the asset named by m_ckFile. From then on a
    /// caller drives it with listMapChipsInPortal once the chip and portal lists are filled, then
    /// with updateMapChip and renderMapChip each frame.
    /// </summary>
    public class clsWorldEditorMgr : clskLikeTask
    {
        /// <summary>
        /// Coin, cog tag and the nine manual block types, in that order. It is static and public,
        /// so other code can index it without an instance of this class.
        /// </summary>
        public static readonly clsBlockInfo.enmBlockType[] t_oeBlockType_items = new clsBlockInfo.enmBlockType[] { 
            clsBlockInfo.enmBlockType.BT___ITEM_COIN_10,
            clsBlockInfo.enmBlockType.BT___ITEM_COIN_50,
            clsBlockInfo.enmBlockType.BT___ITEM_COIN_100,
            clsBlockInfo.enmBlockType.BT___ITEM_COG_TAG_0,

            clsBlockInfo.enmBlockType.BT___MANUAL_MELEE,
            clsBlockInfo.enmBlockType.BT___MANUAL_JITANDA,
            clsBlockInfo.enmBlockType.BT___MANUAL_B_DASH,
            clsBlockInfo.enmBlockType.BT___MANUAL_HEART,
            clsBlockInfo.enmBlockType.BT___MANUAL_KABE,
            clsBlockInfo.enmBlockType.BT___MANUAL_HOLD,
            clsBlockInfo.enmBlockType.BT___MANUAL_2JUMP,
            clsBlockInfo.enmBlockType.BT___MANUAL_BACK,
            clsBlockInfo.enmBlockType.BT___MANUAL_FIN
        };

        /// <summary>
        /// Written by the constructor and read by RS(). Each new construction overwrites it, so
        /// RS() returns the most recently built instance.
        /// </summary>
        private static clsWorldEditorMgr t_cSingletonInstance = null;

        /// <summary>
        /// Lower bound for the shrink applied to a held chip in renderMapChip. updateMapChip also
        /// snaps m_f32HoldScale straight to this value when a held chip cannot be put down.
        /// </summary>
        private const float fHOLD_SCALE_MIN = 0.5f;

        /// <summary>
        /// Only the starting capacity of m_cPortal_list; the list still grows if more portals are
        /// added.
        /// </summary>
        private const int RESERVE_PORTALS = 128;
        /// <summary>
        /// Also sizes the two fixed active arrays, so it is a hard cap: a gather that finds more
        /// than 8192 chips to update or draw in one frame would store past the end of the array and
        /// throw IndexOutOfRangeException.
        /// </summary>
        private const int RESERVE_ACTIVES = 8192;      // NOKIAは3000位で良いが・・・

        #region FIELD:Content, Render, Camera
        /// <summary>
        /// Created in load() rather than in a field initializer, with its root directory set to
        /// "Content" before the first Load call.
        /// </summary>
        private ContentManager m_rcContent;
        /// <summary>
        /// These references, and the manager, particle, player and sound references below, are
        /// copied once in the constructor. A shared instance that is replaced later is not picked
        /// up here.
        /// </summary>
        private clskRender3d m_rcRender3d;
        private clskRender2d m_rcRender2d;
        private Effect m_rcEffect;
        private clsCamera m_rcCamera;
        private clskPeripheral m_rcPeripheral;
        #endregion

        #region FIELD:game MGR
        private clsGameMgr m_rcGameMgr;
        private clsParticleMgr m_rcParticleMgr;
        #endregion

        #region FIELD:player
        private clsPlayer m_rcPlayer;
        #endregion

        #region FIELD:sound
        private clsSoundMgr m_rcSoundMgr;
        #endregion

        #region FIELD:edit
        /// <summary>
        /// Only findFreeMapChip writes this, moving it onto the first chip that lies outside every
        /// portal.
        /// </summary>
        private Vector3 m_sCursorPos;
        #endregion

        #region FIELD:
        /// <summary>
        /// Shared scratch offset for grass chips. Its Y is overwritten with the current chip's
        /// half-height before each use, and X and Z stay zero, so one field serves every grass chip
        /// in turn.
        /// </summary>
        private Vector3 m_sOffsetBd_grass = new Vector3();
        /// <summary>
        /// Master list of all chips. Portals keep their own references to these same objects, and
        /// per-frame work goes through the portal lists, not through this list.
        /// </summary>
        private List<clsMapChip> m_cMapChip_list = new List<clsMapChip>(18000);
        /// <summary>
        /// Chips queued during a frame for insertion into a portal; update_add_kill drains it at
        /// the start of the next updateMapChip.
        /// </summary>
        private List<clsMapChip> m_cMapChip_list_add = new List<clsMapChip>(8);
        /// <summary>
        /// Chips queued for removal. changeMapChip and getStateMapChip scan it first, so a chip
        /// already queued is not rewarded or broken a second time.
        /// </summary>
        private List<clsMapChip> m_cMapChip_list_kill = new List<clsMapChip>(8);
        /// <summary>
        /// Refilled by each renderMapChip with the chips flagged BS___ALPHA, drawn after the
        /// particles, and cleared at the end of the same call.
        /// </summary>
        private List<clsMapChip> m_cMapChip_list_alpha = new List<clsMapChip>(1024);
        /// <summary>
        /// The name held here is the asset name passed to the content manager in load().
        /// </summary>
        private clskFile m_ckFile = new clskFile(clsGame1.g_cBlockFolder + "map1");
        /// <summary>
        /// One scale shared by every held chip, stepped by 0.06 per renderMapChip call between
        /// about 0.46 and about 1.0.
        /// </summary>
        private float m_f32HoldScale = 1.0f;

        // update
        private int m_s32Visibles_update;
        /// <summary>
        /// Number of entries written to _m_cMapChip_list_active_update by the last gather, and the
        /// loop bound for updateMapChip and every collision query. m_s32Visibles_update counts
        /// chips that passed the update clip, including those later dropped because they are off
        /// screen and flagged BS___UPDATE_EQ_RENDER, so it can be larger than this count.
        /// </summary>
        private int m_s32Visibles_update2;
        /// <summary>
        /// Number of entries written to _m_cMapChip_list_active_render by the last gather;
        /// renderMapChip draws exactly this many.
        /// </summary>
        private int m_s32Visibles_render;

        // 変更したか
        private bool m_bChanged;

        // 終了した？ 
        private bool m_bFinish;
        #endregion

        #region FIELD:
        /// <summary>
        /// Block type table. The same enum value appears in several rows that differ only in their
        /// flags, for example BOX_0 with each BS___ADD_ flag, so the flags rather than the type
        /// decide what a broken box drops. Rows that list more than one asset name belong to the
        /// types whose update code indexes m_ocBlocks_anims by more than one frame. The constructor
        /// calls create() on every row.
        /// </summary>
        private readonly clsBlockInfo[] t_ocBlockInfos = new clsBlockInfo[]{
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_0,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_1,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_FIX_0,               clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "obj_box_fix0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_HOLDABLE_FIX_0,      clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD, clsGame1.g_cOpt + "obj_box_holdable_fix0"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_0,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_10 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_1,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_10 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_0,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_50 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_1,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_50 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_0,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_100 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_1,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_100 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box1"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_0,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ADD_COG_TAG, clsGame1.g_cOpt + "obj_box0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_1,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ADD_COG_TAG, clsGame1.g_cOpt + "obj_box1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_0,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ADD_RAINBOW, clsGame1.g_cOpt + "obj_box0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_1,                   clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ADD_RAINBOW, clsGame1.g_cOpt + "obj_box1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_FREEZER_0,           clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___ALPHA, clsGame1.g_cOpt + "obj_box_freezer0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_CLEAR_0,             clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ADD_BOX_FIX, clsGame1.g_cOpt + "obj_box_clear0"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_CLEAR_0,           clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_10 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box_clear0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_CLEAR_0,           clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_50 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box_clear0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_CLEAR_0,           clsBlockInfo.BS___HIT | clsBlockInfo.BS___ADD_COIN_100 | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_box_clear0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_CLEAR_0,           clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ADD_COG_TAG, clsGame1.g_cOpt + "obj_box_clear0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_CLEAR_0,           clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ADD_RAINBOW, clsGame1.g_cOpt + "obj_box_clear0"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_TOGE_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___DAMAGE, clsGame1.g_cOpt + "obj_box_toge0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_TOGE_1,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___DAMAGE, clsGame1.g_cOpt + "obj_box_toge1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_BOX_TOGE_2,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___DAMAGE, clsGame1.g_cOpt + "obj_box_toge2"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_COIN_10,                 clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_coin_10"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_COIN_50,                 clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_coin_50"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_COIN_100,                clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_coin_100"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_COG_TAG_0,               clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_cog_tag0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_ONIGIRI_0,               clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_onigiri0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_RAINBOW_0,               clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_rainbow0"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_GRASS_0,                 clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_grass0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_GRASS_5,                 clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_grass5"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_GRASS_1,                 clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_grass1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_GRASS_2,                 clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_grass2"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_GRASS_4,                 clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_grass4"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_GRASS_3,                 clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_grass3"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_TREE_0,                  clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_tree0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_TREE_1,                  clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_tree1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_TREE_2,                  clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "nat_tree2"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_JUMP_0,               clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___HOLD, clsGame1.g_cOpt + "obj_jump0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_LADDER_0,             clsBlockInfo.BS___GRIP | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "obj_ladder0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_ROPE_Y_0,             clsBlockInfo.BS___GRIP | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "obj_rope_y0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_ROPE_X_0,             clsBlockInfo.BS___GRIP | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "obj_rope_x1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_YUKA_Y_0,             clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD, clsGame1.g_cOpt + "obj_yuka0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_YUKA_Y_0,             clsBlockInfo.BS___HIT | clsBlockInfo.BS___X_AXIS | clsBlockInfo.BS___HOLD, clsGame1.g_cOpt + "obj_yuka0"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_CHECK_POINT_0,           clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_checkPoint0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_KEY_0,                   clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_key0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ITEM_JET_PACK_0,              clsBlockInfo.BS___GET | clsBlockInfo.BS___UPDATE_EQ_RENDER, clsGame1.g_cOpt + "item_jet_pack0"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_DOOR_0,                  clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "obj_door0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_TREASURE_0,             clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "obj_treasure0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_TREASURE_1,             clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE | clsBlockInfo.BS___MELEE, clsGame1.g_cOpt + "obj_treasure1" , clsGame1.g_cOpt + "obj_treasure2"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_TREASURE_3,             clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "obj_treasure3"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_TREASURE_4,             clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "obj_treasure4"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_FIRE_0,                 clsBlockInfo.BS___HIT | clsBlockInfo.BS___DAMAGE, clsGame1.g_cOpt + "obj_fire0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_FIRE_0,                 clsBlockInfo.BS___HIT | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___ADD_FIRE, clsGame1.g_cOpt + "obj_fire0"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_WATER_0,                  clsBlockInfo.BS___WATER | clsBlockInfo.BS___ALPHA, clsGame1.g_cOpt + "obj_water0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_WATER_1,                  clsBlockInfo.BS___WATER | clsBlockInfo.BS___ALPHA, clsGame1.g_cOpt + "obj_water1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_WATER_2,                  clsBlockInfo.BS___WATER | clsBlockInfo.BS___ALPHA, clsGame1.g_cOpt + "obj_water2"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_WATER_3,                  clsBlockInfo.BS___WATER | clsBlockInfo.BS___ALPHA, clsGame1.g_cOpt + "obj_water3"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_CHIKINA_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_chikina0", clsGame1.g_cOpt + "enemy_chikina1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_CHIKINA_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___RETURN | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_chikina0", clsGame1.g_cOpt + "enemy_chikina1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_CHIKINA_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___HEAD_DEAD | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_chikina_b0", clsGame1.g_cOpt + "enemy_chikina_b1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_CHIKINA_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___RETURN | clsBlockInfo.BS___HEAD_DEAD | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_chikina_b0", clsGame1.g_cOpt + "enemy_chikina_b1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_TOGENA_0,               clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_togena0", clsGame1.g_cOpt + "enemy_togena1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_TOGENA_0,               clsBlockInfo.BS___HIT | clsBlockInfo.BS___RETURN | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_togena0", clsGame1.g_cOpt + "enemy_togena1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_DEKENA_0,               clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_dekena0", clsGame1.g_cOpt + "enemy_dekena1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_DEKENA_0,               clsBlockInfo.BS___HIT | clsBlockInfo.BS___RETURN | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_dekena0", clsGame1.g_cOpt + "enemy_dekena1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_FLYNA_0,                clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_flyna0", clsGame1.g_cOpt + "enemy_flyna1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_FLYNA_0,                clsBlockInfo.BS___HIT | clsBlockInfo.BS___X_AXIS | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_flyna0", clsGame1.g_cOpt + "enemy_flyna1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_FLYNA_0,                clsBlockInfo.BS___HIT | clsBlockInfo.BS___HEAD_DEAD | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_flyna_b0", clsGame1.g_cOpt + "enemy_flyna_b1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_FLYNA_0,                clsBlockInfo.BS___HIT | clsBlockInfo.BS___HEAD_DEAD | clsBlockInfo.BS___X_AXIS | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE_LRD | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_flyna_b0", clsGame1.g_cOpt + "enemy_flyna_b1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_GYOGYONA_0,             clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_gyogyona0" , clsGame1.g_cOpt + "enemy_gyogyona1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_LAST_BOSS_0,            clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "a_player_walk0"),
            
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_U_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "enemy_killerdaina_u0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_D_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "enemy_killerdaina_d0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_R_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "enemy_killerdaina_r0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_L_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___KABE, clsGame1.g_cOpt + "enemy_killerdaina_l0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_U_0,                 clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_killerna_u0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_D_0,                 clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_killerna_d0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_R_0,                 clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_killerna_r0"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_L_0,                 clsBlockInfo.BS___HIT | clsBlockInfo.BS___HOLD | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "enemy_killerna_l0"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___OBJ_FIRE_BALL_0,              clsBlockInfo.BS___HIT | clsBlockInfo.BS___DAMAGE | clsBlockInfo.BS___MELEE | clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___ENEMY, clsGame1.g_cOpt + "obj_fire1"),

            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_MELEE,               clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_melee0", clsGame1.g_cOpt + "manual_melee1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_JITANDA,             clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_jitanda0", clsGame1.g_cOpt + "manual_jitanda2"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_B_DASH,              clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_B_dash0", clsGame1.g_cOpt + "manual_B_dash1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_HEART,               clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_heart0", clsGame1.g_cOpt + "manual_heart1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_KABE,                clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_kabe0", clsGame1.g_cOpt + "manual_kabe1", clsGame1.g_cOpt + "manual_kabe2"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_HOLD,                clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_hold0", clsGame1.g_cOpt + "manual_hold1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_2JUMP,               clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_2jump0", clsGame1.g_cOpt + "manual_2jump1", clsGame1.g_cOpt + "manual_2jump2", clsGame1.g_cOpt + "manual_2jump3"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_BACK,                clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_backToTheStart_j0", clsGame1.g_cOpt + "manual_backToTheStart_j1"),
            new clsBlockInfo(clsBlockInfo.enmBlockType.BT___MANUAL_FIN,                 clsBlockInfo.BS___WALK_INF | clsBlockInfo.BS___MANUAL, clsGame1.g_cOpt + "manual_fin_j0", clsGame1.g_cOpt + "manual_fin_j1"),
        };
        #endregion

        #region FIELD:
        /// <summary>
        /// Portals in the order they were added. Gathering, adding and removing all walk this list
        /// front to back, and that order decides which portal wins where portals overlap.
        /// </summary>
        private List<clsPortal> m_cPortal_list = new List<clsPortal>(RESERVE_PORTALS);
        /// <summary>
        /// List versions of the active sets, exposed through the properties at the end of the
        /// class. The gather writes only the parallel arrays below.
        /// </summary>
        private List<clsMapChip> m_cMapChip_list_active_update0 = new List<clsMapChip>(RESERVE_ACTIVES);
        private List<clsMapChip> m_cMapChip_list_active_render0 = new List<clsMapChip>(RESERVE_ACTIVES);
        /// <summary>
        /// Backing arrays of fixed length RESERVE_ACTIVES. Entries past the current counts keep
        /// stale references from earlier frames and must not be read.
        /// </summary>
        private clsMapChip[] _m_cMapChip_list_active_update0 = new clsMapChip[RESERVE_ACTIVES];
        private clsMapChip[] _m_cMapChip_list_active_render0 = new clsMapChip[RESERVE_ACTIVES];
        /// <summary>
        /// These references are null until the constructor points them at the "0" fields above, so
        /// nothing that reads them may run before construction finishes.
        /// </summary>
        private List<clsMapChip> m_cMapChip_list_active_update;
        private List<clsMapChip> m_cMapChip_list_active_render;
        private clsMapChip[] _m_cMapChip_list_active_update;
        private clsMapChip[] _m_cMapChip_list_active_render;
        #endregion

        /// <summary>
        /// Puts each chip into every portal whose rectangle strictly contains the chip's position.
        /// The test treats m_sPos_start as the top-left corner and m_sPos_end as the bottom-right
        /// corner, because it needs start.Y &gt; chip.Y &gt; end.Y. A chip lying exactly on an
        /// edge, or outside every portal, is never gathered. The portal lists are not cleared
        /// first, so each call appends again.
        /// </summary>
        public void listMapChipsInPortal()
        {
            foreach (clsMapChip _rcMapChip in m_cMapChip_list) {
                foreach (clsPortal _rcPortal in m_cPortal_list) {
                    // 範囲内かどうか
                    if (_rcMapChip.m_sPos.X > _rcPortal.m_sPos_start.X &&
                        _rcMapChip.m_sPos.X < _rcPortal.m_sPos_end.X   &&
                        _rcMapChip.m_sPos.Y > _rcPortal.m_sPos_end.Y   &&
                        _rcMapChip.m_sPos.Y < _rcPortal.m_sPos_start.Y
                    ) {
                         // There is no break after the add, so a chip inside two overlapping
                         // portals is listed in both and can be gathered twice in one frame.
                         _rcPortal.m_cMapChips_list.Add(_rcMapChip);
                        // The count is cast to short, so a portal holding more than 32767 chips
                        // would store a wrapped, negative value here.
                        _rcPortal.m_s16MapChips = (short)_rcPortal.m_cMapChips_list.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Loads through the content pipeline. The asset name comes from m_ckFile, which is built
        /// from clsGame1.g_cBlockFolder plus "map1".
        /// </summary>
        public void load()
        {
            m_rcContent = new ContentManager(clsGame1.RS().Services);
            m_rcContent.RootDirectory = "Content";
            // Content.Load runs the reader registered for clsMapchipReader_temp against the
            // compiled asset of this name, relative to the "Content" root.
            clsMapchipReader_temp cMapChipReader = m_rcContent.Load<clsMapchipReader_temp> (m_ckFile.cName);
        }

        /// <summary>
        /// Moves a chip back and forth one unit per call along Y, or along X when its block info
        /// has BS___X_AXIS. m_f32Move counts the steps, and ST___RIGHT_DIR selects the direction.
        /// </summary>
        private void updateObj_yuka(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos)
        {
            rcMapChip.updateOldState();

            // Without the RIGHT_DIR flag the vertical chip moves up (+Y) and the horizontal one
            // moves right (+X); with the flag set both move the other way.
            if (!clskMisc.checkBit_b(rcBlockInfos.m_ou32BlockState, clsBlockInfo.BS___X_AXIS)) {
                if (!rcMapChip.checkState(clsEntity.ST___RIGHT_DIR)) {
                    rcMapChip.m_sPos.Y += 1.0f;
                }
                else {
                    rcMapChip.m_sPos.Y -= 1.0f;
                }
            }
            else {
                if (!rcMapChip.checkState(clsEntity.ST___RIGHT_DIR)) {
                    rcMapChip.m_sPos.X += 1.0f;
                }
                else {
                    rcMapChip.m_sPos.X -= 1.0f;
                }
            }
            // Reverses once the counter passes m_of32MoveParam. For example, with a parameter of
            // 60 the counter reaches 61 after 61 steps, so the chip travels 61 units before it
            // turns, and the counter restarts from 0 for the return leg.
            rcMapChip.m_f32Move += 1.0f;
            if (rcMapChip.m_of32MoveParam < rcMapChip.m_f32Move) { 
                rcMapChip.xorState(clsEntity.ST___RIGHT_DIR);
                rcMapChip.m_f32Move = 0;
            }
            // The world matrix is rebuilt only after the final position is known, so the drawn
            // chip matches the position the collision queries use.
            rcMapChip.updateWorldMatrix();
        }

        /// <summary>
        /// Walking enemy with gravity. It moves sideways by 0.2 × f32Sp, falls by 0.75, lands on
        /// any BS___HIT chip below it, optionally turns at ledges, and on half of the frames
        /// bounces off side walls. f32Sp and s32AnimShift let the same routine drive slower and
        /// faster kinds.
        /// </summary>
        private void updateEnemy_chikina(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos, float f32Sp, int s32AnimShift)
        {
            rcMapChip.updateOldState();
            // The old state is saved before GROUND is cleared, so checkState_old still reports
            // whether the chip stood on something in the previous call, which the ledge turn below
            // relies on.
            rcMapChip.resetState(clsEntity.ST___GROUND);

            // Two-frame walk cycle. With shift 4 the index flips every 16 counts; adding m_s32No
            // >> 1 offsets the phase, so chips numbered 0–1 and 2–3 animate out of step.
            rcMapChip.m_cBlocks = rcBlockInfos.m_ocBlocks_anims[(m_rcSys.s32GameCnt >> s32AnimShift) + (rcMapChip.m_s32No >> 1) & 1];
            clsBlocks rcBlocks = rcMapChip.m_cBlocks;

            // For example, f32Sp 1.0 moves 0.2 per call and f32Sp 5.0 moves 1.0 per call.
            float f32SpX = 0.2f * f32Sp;
            if (!rcMapChip.checkState(clsEntity.ST___RIGHT_DIR)) {
                rcMapChip.m_sPos.X -= f32SpX;
            }
            else {
                rcMapChip.m_sPos.X += f32SpX;
            }
            
            // 落下
            rcMapChip.m_sPos.Y -= 0.75f;
            clsMapChip cColliMapChip;
            Vector3 sTempPos = rcMapChip.m_sPos;
            // The probe sits one unit below the already lowered position, and its half-width is 2
            // smaller than the chip's, so a wall just beside the chip is not mistaken for ground.
            sTempPos.Y -= 1.0f;
            // The self-excluding overload is used because the chip itself is in the active set and
            // carries BS___HIT.
            if (checkColliMapChip_visible_update(rcMapChip, ref sTempPos, rcBlocks.s32BdX_h - 2.0f, rcBlocks.s32BdY_h, out cColliMapChip, clsBlockInfo.BS___HIT)) {
                // Snaps onto the top of the support. For example, a floor at Y 0 with half-height
                // 8 and a chip with half-height 8 gives Y = 0 + 8 + 8 = 16, which cancels the 0.75
                // fall.
                rcMapChip.m_sPos.Y = cColliMapChip.m_sPos.Y + (cColliMapChip.m_cBlocks.s32BdY_h + rcBlocks.s32BdY_h);
                rcMapChip.setState(clsEntity.ST___GROUND);
            }
            else {
                // With BS___RETURN, walking off an edge that supported the chip in the previous
                // call moves it back to its old X shifted one unit against its direction and
                // reverses it, so it patrols its platform instead of dropping.
                if (clskMisc.checkBit_b(rcBlockInfos.m_ou32BlockState, clsBlockInfo.BS___RETURN)) {
                    if (rcMapChip.checkState_old(clsEntity.ST___GROUND)) {
                        if (rcMapChip.checkState(clsEntity.ST___RIGHT_DIR)) {
                            rcMapChip.m_sPos.X = rcMapChip.m_sPos_old.X - 1.0f;
                        }
                        else {
                            rcMapChip.m_sPos.X = rcMapChip.m_sPos_old.X + 1.0f;
                        }
                        rcMapChip.xorState(clsEntity.ST___RIGHT_DIR);
                    }
                }
            }



            // Adding m_s32No to the count spreads the side check, so each chip runs it on every
            // second count and neighbouring numbers alternate.
            if (((m_rcSys.s32GameCnt + rcMapChip.m_s32No) & 1) == 0) {
                // Tests at the pre-fall height with a half-height 2 smaller. The floor the chip
                // stands on then lies 2 units below the probe and is not reported as a wall.
                sTempPos.Y = rcMapChip.m_sPos_old.Y;

                sTempPos.X = rcMapChip.m_sPos.X;
                if (checkColliMapChip_visible_update(rcMapChip, ref sTempPos, rcBlocks.s32BdX_h + 2.0f, rcBlocks.s32BdY_h - 2.0f, out cColliMapChip, clsBlockInfo.BS___HIT)) {
                    // Pushes the chip clear with a 2-unit gap and turns it away from the obstacle.
                    // For example, a wall at X 0 with half-width 8 and a chip with half-width 8
                    // coming from the right gives X = 0 + 8 + 8 + 2 = 18, facing right.
                    if (cColliMapChip.m_sPos.X <= rcMapChip.m_sPos.X) {
                        // 右に衝突
                        rcMapChip.m_sPos.X = cColliMapChip.m_sPos.X + (cColliMapChip.m_cBlocks.s32BdX_h + rcBlocks.s32BdX_h + 2);
                        rcMapChip.setState(clsEntity.ST___RIGHT_DIR);
                    }
                    else {
                        // 左に衝突
                        rcMapChip.m_sPos.X = cColliMapChip.m_sPos.X - (cColliMapChip.m_cBlocks.s32BdX_h + rcBlocks.s32BdX_h + 2);
                        rcMapChip.resetState(clsEntity.ST___RIGHT_DIR);
                    }
                }
            }

            rcMapChip.updateWorldMatrix();
        }

        /// <summary>
        /// Same back-and-forth motion as updateObj_yuka, with a two-frame animation that flips
        /// every 8 counts.
        /// </summary>
        private void updateEnemy_flyna(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos)
        {
            rcMapChip.updateOldState();
            // Shift binds before &, so this reads (s32GameCnt >> 3) & 1.
            rcMapChip.m_cBlocks = rcBlockInfos.m_ocBlocks_anims[m_rcSys.s32GameCnt >> 3 & 1];

            // xor
            if (!clskMisc.checkBit_b(rcBlockInfos.m_ou32BlockState, clsBlockInfo.BS___X_AXIS)) {
                if (!rcMapChip.checkState(clsEntity.ST___RIGHT_DIR)) {
                    rcMapChip.m_sPos.Y += 1.0f;
                }
                else {
                    rcMapChip.m_sPos.Y -= 1.0f;
                    // While a vertical one moves down, the animation is pinned to frame 1,
                    // overriding the frame chosen above.
                    rcMapChip.m_cBlocks = rcBlockInfos.m_ocBlocks_anims[1];
                }
            }
            else {
                if (!rcMapChip.checkState(clsEntity.ST___RIGHT_DIR)) {
                    rcMapChip.m_sPos.X += 1.0f;
                }
                else {
                    rcMapChip.m_sPos.X -= 1.0f;
                }
            }
            rcMapChip.m_f32Move += 1.0f;
            if (rcMapChip.m_of32MoveParam < rcMapChip.m_f32Move) {
                rcMapChip.xorState(clsEntity.ST___RIGHT_DIR);
                rcMapChip.m_f32Move = 0;
            }
            rcMapChip.updateWorldMatrix();
        }

        /// <summary>
        /// Swims sideways at 0.1 per call and faces its direction by turning π around Y. On every
        /// second count it checks whether it is still in water: inside, it bounces off solid chips;
        /// outside, it reverses, and after enough counted checks while on screen it breaks itself
        /// through changeMapChip.
        /// </summary>
        private void updateEnemy_gyogyona(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos)
        {
            rcMapChip.updateOldState();

            // 口パク
            rcMapChip.m_cBlocks = rcBlockInfos.m_ocBlocks_anims[(m_rcSys.s32GameCnt >> 4) + (rcMapChip.m_s32No >> 1) & 1];
            clsBlocks rcBlocks = rcMapChip.m_cBlocks;

            // Facing left (no RIGHT_DIR) uses a π rotation around Y; facing right uses none.
            float f32RotY = 0;
            if (!rcMapChip.checkState(clsEntity.ST___RIGHT_DIR)) {
                rcMapChip.m_sPos.X -= 0.1f;
                f32RotY = (float)Math.PI * 1.0f;
            }
            else {
                rcMapChip.m_sPos.X += 0.1f;
            }
            
            clsMapChip cColliMapChip;
            Vector3 sTempPos = rcMapChip.m_sPos;
            // Both checks below run only on the chip's parity count, so the 60-step limit further
            // down spans about 120 counts.
            if (((m_rcSys.s32GameCnt + rcMapChip.m_s32No) & 1) == 0) {

                // The overload without a self argument is enough here because the fish's own block
                // info has no BS___WATER flag. The half-width is shrunk by 5, so the fish counts
                // as out of water before its whole body leaves it.
                if (checkColliMapChip_visible_update(ref sTempPos, rcBlocks.s32BdX_h + -5.0f, rcBlocks.s32BdY_h, out cColliMapChip, clsBlockInfo.BS___WATER)) {
                    rcMapChip.m_f32Move = 0;
                    // Held chips (ST___HOLD) are masked out, so a box the player carries does not
                    // turn the fish.
                    if (checkColliMapChip_visible_update(rcMapChip, ref sTempPos, rcBlocks.s32BdX_h, rcBlocks.s32BdY_h, out cColliMapChip, clsBlockInfo.BS___HIT, clsEntity.ST___HOLD)) {
                        if (cColliMapChip.m_sPos.X <= rcMapChip.m_sPos.X) {
                            // 右に衝突
                            rcMapChip.m_sPos.X = cColliMapChip.m_sPos.X + (cColliMapChip.m_cBlocks.s32BdX_h + rcBlocks.s32BdX_h);
                            rcMapChip.setState(clsEntity.ST___RIGHT_DIR);
                        }
                        else {
                            // 左に衝突
                            rcMapChip.m_sPos.X = cColliMapChip.m_sPos.X - (cColliMapChip.m_cBlocks.s32BdX_h + rcBlocks.s32BdX_h);
                            rcMapChip.resetState(clsEntity.ST___RIGHT_DIR);
                        }
                    }
                }
                else {
                    // Leaving water reverses the fish and steps it 2 units back toward the water.
                    if (!rcMapChip.checkState(clsEntity.ST___RIGHT_DIR)) {
                        rcMapChip.setState(clsEntity.ST___RIGHT_DIR);
                        rcMapChip.m_sPos.X += 2.0f;
                    }
                    else {
                        rcMapChip.resetState(clsEntity.ST___RIGHT_DIR);
                        rcMapChip.m_sPos.X -= 2.0f;
                    }
                    // Out-of-water time accumulates only while the chip is on screen, and it is
                    // reset to 0 as soon as the water check passes again.
                    if (rcMapChip.m_bVisible_render) {
                        rcMapChip.m_f32Move++;
                        // After more than 60 counted checks the fish is broken. changeMapChip
                        // reaches its default case with bMelee true, so an enemy-flagged fish also
                        // gives 5 score. The particle direction is LEFT when the fish is left of
                        // the player and RIGHT otherwise.
                        if (60 < rcMapChip.m_f32Move) {
                            clskMisc.enmDir eDir = clskMisc.enmDir.DIR___RIGHT;
                            if (rcMapChip.m_sPos.X < m_rcPlayer.sPos.X) { 
                                eDir = clskMisc.enmDir.DIR___LEFT;
                            }
                            this.changeMapChip(rcMapChip, true, eDir);
                        }
                    }
                }
            }

            // Rebuilds the matrix with the facing rotation whether or not the parity checks ran
            // this count.
            rcMapChip.updateWorldMatrixRotY(f32RotY);
        }

        /// <summary>
        /// Static launcher. On every second count it shrinks toward the side it fires from, and
        /// when its counter drops below 0 it queues a matching flying enemy 8 units out from its
        /// centre and starts the cycle again.
        /// </summary>
        private void updateEnemy_killerdaina(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos)
        {
            // This skips the opposite parity to the walking enemies, so even-parity checks and
            // odd-parity launchers do not land on the same count for the same chip number.
            if (((m_rcSys.s32GameCnt + rcMapChip.m_s32No) & 1) == 0) {
                return;
            }

            rcMapChip.m_f32Move--;
            // Maps the counter to a scale between 1 and 0.5. At m_f32Move 120 the scale is 1 −
            // 0/240 = 1; at 60 it is 0.75; at 0 it is 0.5.
            float f32Scale = 1.0f - (120.0f - rcMapChip.m_f32Move) * (1.0f / 240.0f);

            // Off-screen launchers keep counting and firing but skip the matrix work, leaving
            // their last matrix in place.
            if (rcMapChip.m_bVisible_render) {
                switch (rcBlockInfos.m_oeBlockType) {
                case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_U_0: {
                        Vector3 sTempPos = new Vector3(0, (float)rcMapChip.m_cBlocks.s32BdY_h, 0);
                        // Offset, scale, position, then minus the offset, in row-vector order. For
                        // U, a point at local Y −h maps to pos.Y − h whatever the scale, so the
                        // bottom edge stays fixed and the top shrinks. D keeps the top edge fixed,
                        // R the left edge and L the right edge.
                        rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(sTempPos) * Matrix.CreateScale(1, f32Scale, 1) * Matrix.CreateTranslation(rcMapChip.m_sPos) * Matrix.CreateTranslation(-sTempPos);
                    }
                    break;
                case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_D_0: {
                        Vector3 sTempPos = new Vector3(0, (float)-rcMapChip.m_cBlocks.s32BdY_h, 0);
                        rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(sTempPos) * Matrix.CreateScale(1, f32Scale, 1) * Matrix.CreateTranslation(rcMapChip.m_sPos) * Matrix.CreateTranslation(-sTempPos);
                    }
                    break;
                case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_R_0: {
                        Vector3 sTempPos = new Vector3((float)rcMapChip.m_cBlocks.s32BdX_h, 0, 0);
                        rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(sTempPos) * Matrix.CreateScale(f32Scale, 1, 1) * Matrix.CreateTranslation(rcMapChip.m_sPos) * Matrix.CreateTranslation(-sTempPos);
                    }
                    break;
                default: {
                        Vector3 sTempPos = new Vector3((float)-rcMapChip.m_cBlocks.s32BdX_h, 0, 0);
                        rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(sTempPos) * Matrix.CreateScale(f32Scale, 1, 1) * Matrix.CreateTranslation(rcMapChip.m_sPos) * Matrix.CreateTranslation(-sTempPos);
                    }
                    break;
                }
            }

            // Each launcher type maps to its flying counterpart: U spawns KILLERNA_U at +8 Y, D at
            // −8 Y, R at +8 X, and anything else L at −8 X.
            if (rcMapChip.m_f32Move < 0) {
                Vector3 sTempPos = rcMapChip.m_sPos;
                clsBlockInfo.enmBlockType eType = clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_U_0;
                switch (rcBlockInfos.m_oeBlockType) {
                case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_U_0: {
                        eType = clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_U_0;
                        sTempPos.Y += 8.0f;
                    }
                    break;
                case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_D_0: {
                        eType = clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_D_0;
                        sTempPos.Y -= 8.0f;
                    }
                    break;
                case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_R_0: {
                        eType = clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_R_0;
                        sTempPos.X += 8.0f;
                    }
                    break;
                default: {
                        eType = clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_L_0;
                        sTempPos.X -= 8.0f;
                    }
                    break;
                }

                // Resetting to 120 restarts the shrink from scale 1. The new chip goes through the
                // add queue, so it only joins a portal at the next update_add_kill.
                rcMapChip.m_f32Move = 120.0f;
                m_cMapChip_list_add.Add(new clsMapChip(ref sTempPos, eType));
            }
        }

        /// <summary>
        /// Flying enemy. On every second count it moves one unit in its fixed direction, spins
        /// around the axis across its path, and after its counter passes 600 queues itself for
        /// removal.
        /// </summary>
        private void updateEnemy_killerna(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos)
        {
            if (((m_rcSys.s32GameCnt + rcMapChip.m_s32No) & 1) == 0) {
                return;
            }

            // The old state is saved only on the counts where the chip moves.
            rcMapChip.updateOldState();

            // 移動
            clskMisc.enmDir eDir = clskMisc.enmDir.DIR___UP;
            // U and D spin around Y while moving vertically; R and L spin around X while moving
            // horizontally. The angle is m_f32Move × 0.035, so it grows 0.07 radians per move.
            switch (rcBlockInfos.m_oeBlockType) {
            case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_U_0: {
                    rcMapChip.m_sPos.Y += 1.0f;
                    eDir = clskMisc.enmDir.DIR___UP;
                    rcMapChip.updateWorldMatrixRotY(rcMapChip.m_f32Move * 0.035f);
                }
                break;
            case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_D_0: {
                    rcMapChip.m_sPos.Y -= 1.0f;
                    eDir = clskMisc.enmDir.DIR___DOWN;
                    rcMapChip.updateWorldMatrixRotY(rcMapChip.m_f32Move * 0.035f);
                }
                break;
            case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_R_0: {
                    rcMapChip.m_sPos.X += 1.0f;
                    eDir = clskMisc.enmDir.DIR___RIGHT;
                    rcMapChip.updateWorldMatrixRotX(rcMapChip.m_f32Move * 0.035f);
                }
                break;
            default: {
                    rcMapChip.m_sPos.X -= 1.0f;
                    eDir = clskMisc.enmDir.DIR___LEFT;
                    rcMapChip.updateWorldMatrixRotX(rcMapChip.m_f32Move * 0.035f);
                }
                break;
            }
            // Starting from 0, the counter passes 600 on the 301st move, which is about 301 units
            // of travel and about 602 counts.
            rcMapChip.m_f32Move += 2.0f;
            if (600.0f < rcMapChip.m_f32Move) { 
                // The break particle is only spawned when the chip is on screen. The chip keeps
                // moving until the kill queue is processed at the next update.
                m_cMapChip_list_kill.Add(rcMapChip);
                if (rcMapChip.m_bVisible_render) {
                    this.m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_BROKEN, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, eDir);
                }
            }
        }

        /// <summary>
        /// Near the player, a grass chip tilts away from them around its base. Once they leave, the
        /// tilt decays by 0.01 per call back toward 0. A chip with no tilt sways idly on a sine
        /// wave.
        /// </summary>
        private void updateObj_grass(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos)
        {
            //! 20130720
            if ((rcMapChip.m_sPos - m_rcPlayer.sPos).LengthSquared() < 100.0f) {
                // Within 10 units (the squared distance is compared with 100). With the player 5
                // units to the right the tilt is 5 × −0.2 = −1.0 radian, and with the player 5
                // units to the left it is +1.0.
                rcMapChip.m_f32Move = (m_rcPlayer.sPos.X - rcMapChip.m_sPos.X) * -0.2f;

                m_sOffsetBd_grass.Y = rcMapChip.m_cBlocks.s32BdY_h;
                // Offset, rotate, position, minus offset: the local point (0, −h) maps to the
                // chip's base, so the rotation pivots at the bottom centre.
                rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(m_sOffsetBd_grass) * Matrix.CreateRotationZ(rcMapChip.m_f32Move) * Matrix.CreateTranslation(rcMapChip.m_sPos) * Matrix.CreateTranslation(-m_sOffsetBd_grass);
            }
            else if(rcMapChip.m_f32Move != 0) {
                if (0 < rcMapChip.m_f32Move) {
                    rcMapChip.m_f32Move -= 0.01f;
                    clskMisc.limitMin(ref rcMapChip.m_f32Move, 0);
                }
                else {
                    rcMapChip.m_f32Move += 0.01f;
                    clskMisc.limitMax(ref rcMapChip.m_f32Move, 0);
                }

                m_sOffsetBd_grass.Y = rcMapChip.m_cBlocks.s32BdY_h;
                rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(m_sOffsetBd_grass) * Matrix.CreateRotationZ(rcMapChip.m_f32Move) * Matrix.CreateTranslation(rcMapChip.m_sPos) * Matrix.CreateTranslation(-m_sOffsetBd_grass);
            }
            else {
                // Idle sway of ±0.2 radians. Shifting m_s32No by 4 adds a phase of 16 counts per
                // chip number, so neighbouring chips do not sway together.
                float f32RotZ = (float)Math.Sin((m_rcSys.s32GameCnt + (rcMapChip.m_s32No << 4)) * 0.05) * 0.2f;
                m_sOffsetBd_grass.Y = rcMapChip.m_cBlocks.s32BdY_h;
                rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(m_sOffsetBd_grass) * Matrix.CreateRotationZ(f32RotZ) * Matrix.CreateTranslation(rcMapChip.m_sPos) * Matrix.CreateTranslation(-m_sOffsetBd_grass);
            }
        }

        /// <summary>
        /// Pulses its height around a fixed bottom edge. With BS___ADD_FIRE it also queues a fire
        /// ball at its own position once every 128 counts.
        /// </summary>
        private void updateObj_fire0(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos)
        {
            {
                Vector3 sTempPos = new Vector3(0, (float)rcMapChip.m_cBlocks.s32BdY_h, 0);
                // Height scale is 1 + sin × 0.7, ranging from 0.3 to 1.7, with the same
                // bottom-anchored matrix order as the U launcher.
                rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(sTempPos) * Matrix.CreateScale(1, 1 + (float)Math.Sin((m_rcSys.s32GameCnt + (rcMapChip.m_s32No << 2)) * 0.15f) * 0.7f, 1) * Matrix.CreateTranslation(rcMapChip.m_sPos) * Matrix.CreateTranslation(-sTempPos);
            }

            //! 20130730
            if (clskMisc.checkBit_b(rcBlockInfos.m_ou32BlockState, clsBlockInfo.BS___ADD_FIRE)) {
                // 一定の周期で球体を召喚 (物理演算とか面倒なので出現して、そのまま停止して消滅させる)
                if (((m_rcSys.s32GameCnt + (rcMapChip.m_s32No << 2)) & 127) == 0) {
                    // A fire ball is queued whenever (count + no × 4) is a multiple of 128, so
                    // chips with different numbers fire at different counts.
                    m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___OBJ_FIRE_BALL_0));
                }
            }
        }

        /// <summary>
        /// Fire ball that rises and falls by itself. Each call it adds m_f32Move to Y and then
        /// lowers m_f32Move by 0.1, and it queues itself for removal once m_f32Move drops below −4.
        /// </summary>
        private void updateObj_fire1(clsMapChip rcMapChip, clsBlockInfo rcBlockInfos)
        {
            rcMapChip.updateOldState();

            // Bit 19 of the chip's state is set here on the first call, so the 4.0 start speed is
            // applied only once.
            if (!rcMapChip.checkState(1U << 19)) {
                rcMapChip.m_f32Move = 4.0f;
                rcMapChip.setState(1U << 19);
            }
            // Step k adds 4 − 0.1(k − 1). The ball peaks about 82 units up after 40 steps, and on
            // about the 81st step the speed drops below −4 and the steps up to then sum to about
            // 0, so it is removed roughly where it started.
            rcMapChip.m_sPos.Y += rcMapChip.m_f32Move;
            rcMapChip.m_f32Move -= 0.1f;
            if (rcMapChip.m_f32Move < -4.0f) {
                m_cMapChip_list_kill.Add(rcMapChip);
            }
            rcMapChip.updateWorldMatrix();
        }

        /// <summary>
        /// Applies the queues filled during the previous frame. It must run before the gather, so
        /// removed chips are not gathered again and added chips can be.
        /// </summary>
        private void update_add_kill()
        {
            // Each killed chip is removed from the first portal whose list contains it. Only
            // portals active in the last gather are searched, and the master list m_cMapChip_list
            // is not touched.
            if (0 < m_cMapChip_list_kill.Count) {
    
                // 削除
                foreach (clsMapChip _rcMapChip in m_cMapChip_list_kill) {
                    bool bRemoved = false;
                    foreach (clsPortal _rcPortal in m_cPortal_list) {


                        // Portals whose m_bActive is false are skipped, so a chip queued inside
                        // such a portal stays in that portal's list.
                        if (_rcPortal.m_bActive) {
                            foreach (clsMapChip _rcMapChip2 in _rcPortal.m_cMapChips_list) {
                                if (_rcMapChip == _rcMapChip2) {

                                    // Removing from the list being enumerated would invalidate its
                                    // enumerator, so the inner loop breaks at once after the
                                    // removal and the outer loop stops through bRemoved.
                                    _rcPortal.m_cMapChips_list.Remove(_rcMapChip);
                                    bRemoved = true;
                                    break;
                                }
                            }
                        }
                        if (bRemoved) {
                            break;
                        }
                    }
                }

                // Both queues are cleared even if an entry matched nothing.
                m_cMapChip_list_kill.Clear();
            }
            // Each queued chip goes into the first portal, in list order, whose rectangle strictly
            // contains its position. A chip on an edge or outside every portal is dropped from the
            // queue without being stored anywhere. New chips are not added to m_cMapChip_list.
            if (0 < m_cMapChip_list_add.Count) {
                
                // 追加
                foreach (clsMapChip _rcMapChip in m_cMapChip_list_add) {
                    foreach (clsPortal _rcPortal in m_cPortal_list) {
                        // 範囲内かどうか
                        if (_rcPortal.m_sPos_end.X > _rcMapChip.m_sPos.X &&
                            _rcPortal.m_sPos_start.X < _rcMapChip.m_sPos.X   &&
                            _rcPortal.m_sPos_start.Y > _rcMapChip.m_sPos.Y   &&
                            _rcPortal.m_sPos_end.Y < _rcMapChip.m_sPos.Y
                        ) {
                             _rcPortal.m_cMapChips_list.Add(_rcMapChip);
                             break;
                        }
                    }
                }

                // Any further queuing during this frame's update is applied by the next call.
                m_cMapChip_list_add.Clear();
            }
        }

        // 動物の状況を更新
        public void updateMapChip()
        {
            // Queued changes from the previous frame are applied first; the gather then fills the
            // active arrays and counts that the loop below and every collision query in the same
            // frame depend on.
            update_add_kill();
            gatherActiveMapChip();

            // Walks only the chips stored by the gather; entries beyond m_s32Visibles_update2 are
            // stale.
            for (int i = 0; i < m_s32Visibles_update2; ++i) { 
                clsMapChip _rcMapChip = _m_cMapChip_list_active_update[i];
                clsBlockInfo _rcBlockInfo = _rcMapChip.m_orcBlockInfo;

                // A chip flagged ST___HOLD is placed relative to the player instead of running its
                // own behaviour. While the player holds it, it sits on top: Y = player.Y + player
                // half-height + chip half-height. In the second case it sits beside the player.
                // Otherwise the code tries to put it down.
                if (_rcMapChip.checkState(clsEntity.ST___HOLD)) {
                    // プレイヤーを持っているぜ！
                    
                    // プレイヤーが同じMapChipを持ってるか
                    if(m_rcPlayer.checkState(clsEntity.ST___HOLDING)) {
                        // プレイヤー立ち
                        _rcMapChip.m_sPos = new Vector3(m_rcPlayer.sPos.X, m_rcPlayer.sPos.Y + m_rcPlayer.cBlocks.s32BdY_h + _rcMapChip.m_cBlocks.s32BdY_h, m_rcPlayer.sPos.Z);
                    }
                    else if(m_rcPlayer.checkState(clsEntity.ST___PUT | clsEntity.ST___HOLD)) {
                        // プレイヤー泳ぎ
                        // 方向を調べて水平方向に置く
                        if (m_rcPlayer.checkState(clsEntity.ST___RIGHT_DIR)) { 
                            // Placed beside the player with a 2-unit gap on the side the player
                            // faces, and the chip takes the same facing.
                            _rcMapChip.m_sPos = new Vector3(m_rcPlayer.sPos.X + (m_rcPlayer.cBlocks.s32BdX_h + _rcMapChip.m_cBlocks.s32BdX_h + 2), m_rcPlayer.sPos.Y, m_rcPlayer.sPos.Z);
                            _rcMapChip.setState(clsEntity.ST___RIGHT_DIR);
                        }
                        else {
                            _rcMapChip.m_sPos = new Vector3(m_rcPlayer.sPos.X - (m_rcPlayer.cBlocks.s32BdX_h + _rcMapChip.m_cBlocks.s32BdX_h + 2), m_rcPlayer.sPos.Y, m_rcPlayer.sPos.Z);
                            _rcMapChip.resetState(clsEntity.ST___RIGHT_DIR);
                        }
                    }
                    else {
                        // プレイヤーなし、置く
                        clsMapChip rcMapChip;
                        // The chip is released only where no other BS___HIT chip overlaps its full
                        // box; the self-excluding overload keeps the chip from blocking itself.
                        if (!this.checkColliMapChip_visible_update(_rcMapChip, ref _rcMapChip.m_sPos, _rcMapChip.m_cBlocks.s32BdX_h, _rcMapChip.m_cBlocks.s32BdY_h, out rcMapChip, clsBlockInfo.BS___HIT)) {
                            _rcMapChip.resetState(clsEntity.ST___HOLD);
                        }
                        else {
                            // ダメ
                            m_f32HoldScale = fHOLD_SCALE_MIN;
                            // The chip cannot be put down here, so the player is forced back into
                            // ST___HOLDING and the hold scale jumps to its minimum.
                            m_rcPlayer.setState(clsEntity.ST___HOLDING);
                        }
                    }

                    // Saving the old state and rebuilding the matrix here keeps held chips
                    // consistent, since they skip the behaviour switch below.
                    _rcMapChip.updateOldState();
                    _rcMapChip.updateWorldMatrix();
                }
                else {
                    // Dispatch by block type. Types without a case fall through to the default,
                    // which only animates GET and MANUAL chips and leaves the rest with their
                    // current matrix.
                    switch (_rcBlockInfo.m_oeBlockType) {
                        case clsBlockInfo.enmBlockType.BT___OBJ_FIRE_0: {
                            this.updateObj_fire0(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_FIRE_BALL_0: {
                            this.updateObj_fire1(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_TREE_0: {
                            // Trees twist around Y by sin × 0.35 radians, with a phase of 4 counts
                            // per chip number; TREE_1, TREE_2 and GRASS_3 use the same formula.
                            _rcMapChip.m_sWorldMatrix = Matrix.CreateRotationY((float)Math.Sin(((m_rcSys.s32GameCnt + (_rcMapChip.m_s32No << 2))) * 0.1f) * 0.35f) * Matrix.CreateTranslation(_rcMapChip.m_sPos);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_TREE_1: {
                            _rcMapChip.m_sWorldMatrix = Matrix.CreateRotationY((float)Math.Sin(((m_rcSys.s32GameCnt + (_rcMapChip.m_s32No << 2))) * 0.1f) * 0.35f) * Matrix.CreateTranslation(_rcMapChip.m_sPos);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_TREE_2: {
                            _rcMapChip.m_sWorldMatrix = Matrix.CreateRotationY((float)Math.Sin(((m_rcSys.s32GameCnt + (_rcMapChip.m_s32No << 2))) * 0.1f) * 0.35f) * Matrix.CreateTranslation(_rcMapChip.m_sPos);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_GRASS_0: {
                            this.updateObj_grass(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_GRASS_1: {
                            this.updateObj_grass(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_GRASS_2: {
                            this.updateObj_grass(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_GRASS_3: {
                            // GRASS_3 is the collectable grass (BS___GET), so it uses the tree
                            // twist instead of the player-reactive tilt of updateObj_grass.
                            _rcMapChip.m_sWorldMatrix = Matrix.CreateRotationY((float)Math.Sin(((m_rcSys.s32GameCnt + (_rcMapChip.m_s32No << 2))) * 0.1f) * 0.35f) * Matrix.CreateTranslation(_rcMapChip.m_sPos);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_GRASS_4: {
                            this.updateObj_grass(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_GRASS_5: {
                            this.updateObj_grass(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_ROPE_X_0: {
                            // Horizontal ropes spin around X without limit, 0.05 radians per
                            // count.
                            _rcMapChip.m_sWorldMatrix = Matrix.CreateRotationX((float)(m_rcSys.s32GameCnt + (_rcMapChip.m_s32No << 2)) * 0.05f) * Matrix.CreateTranslation(_rcMapChip.m_sPos);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_ROPE_Y_0: {
                            Vector3 sTempPos = _rcMapChip.m_sPos;
                            // Vertical ropes are drawn 6 units back along Z and spin around Y at
                            // the same rate.
                            sTempPos.Z -= 6.0f;
                            _rcMapChip.m_sWorldMatrix = Matrix.CreateRotationY((float)(m_rcSys.s32GameCnt + (_rcMapChip.m_s32No << 2)) * 0.05f) * Matrix.CreateTranslation(sTempPos);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_JUMP_0:
                        case clsBlockInfo.enmBlockType.BT___ITEM_CHECK_POINT_0: { // 共通
                            // Jump pads and check points bob with a height scale of 1 ± 0.35, so
                            // between 0.65 and 1.35, around a fixed bottom edge.
                            Vector3 sTempPos = new Vector3(0, (float)_rcMapChip.m_cBlocks.s32BdY_h, 0);
                            _rcMapChip.m_sWorldMatrix = Matrix.CreateTranslation(sTempPos) * Matrix.CreateScale(1, 1 + (float)Math.Sin((m_rcSys.s32GameCnt + (_rcMapChip.m_s32No << 2)) * 0.2f) * 0.35f, 1) * Matrix.CreateTranslation(_rcMapChip.m_sPos) * Matrix.CreateTranslation(-sTempPos);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___OBJ_YUKA_Y_0: {
                            updateObj_yuka(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___ENEMY_CHIKINA_0: {
                            // Base walker: speed 1.0 gives 0.2 units per call, with the animation
                            // flipping every 16 counts.
                            this.updateEnemy_chikina(_rcMapChip, _rcBlockInfo, 1.0f, 4);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___ENEMY_FLYNA_0: {
                            this.updateEnemy_flyna(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___ENEMY_TOGENA_0: {
                            // Same movement and timing as the base walker; only its flags and
                            // assets differ in the table.
                            this.updateEnemy_chikina(_rcMapChip, _rcBlockInfo, 1.0f, 4);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___ENEMY_DEKENA_0: {
                            // Faster walker: 5.0 gives 1.0 unit per call, with the animation
                            // flipping every 8 counts.
                            this.updateEnemy_chikina(_rcMapChip, _rcBlockInfo, 5.0f, 3);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___ENEMY_GYOGYONA_0: {
                            this.updateEnemy_gyogyona(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_U_0:
                        case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_D_0:
                        case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_R_0:
                        case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERDAINA_L_0: {
                            this.updateEnemy_killerdaina(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_U_0:
                        case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_D_0:
                        case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_R_0:
                        case clsBlockInfo.enmBlockType.BT___ENEMY_KILLERNA_L_0: {
                            this.updateEnemy_killerna(_rcMapChip, _rcBlockInfo);
                            break;
                        }
                        default: { 
                            // 通常
                            if(clskMisc.checkBit_b(_rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___GET)) {
                                // Collectables spin around Y at 0.1 radians per count, phase
                                // shifted by 4 counts per chip number.
                                _rcMapChip.m_sWorldMatrix = Matrix.CreateRotationY((m_rcSys.s32GameCnt + (_rcMapChip.m_s32No << 2)) * 0.1f) * Matrix.CreateTranslation(_rcMapChip.m_sPos);
                            }
                            else if(clskMisc.checkBit_b(_rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___MANUAL)) {
                                // Every 32 counts a manual steps through its frames. With two
                                // frames it goes 0→1→0; with three, 0→1→2→0; with four, 0→1→2→3→0.
                                // The four-frame test is checked before the three-frame test so
                                // that frame 2 moves to 3 rather than back to 0.
                                if ((m_rcSys.s32GameCnt & 31) == 0) {
                                    if (_rcMapChip.m_cBlocks == _rcBlockInfo.m_ocBlocks_anims[0]) {
                                        _rcMapChip.m_cBlocks = _rcBlockInfo.m_ocBlocks_anims[1];
                                    }
                                    else if(_rcBlockInfo.m_ocBlocks_anims.Length == 4 && _rcMapChip.m_cBlocks == _rcBlockInfo.m_ocBlocks_anims[2]) {
                                        _rcMapChip.m_cBlocks = _rcBlockInfo.m_ocBlocks_anims[3];
                                    }
                                    else if (3 <= _rcBlockInfo.m_ocBlocks_anims.Length && _rcMapChip.m_cBlocks == _rcBlockInfo.m_ocBlocks_anims[1]) {
                                        _rcMapChip.m_cBlocks = _rcBlockInfo.m_ocBlocks_anims[2];
                                    }
                                    else {
                                        _rcMapChip.m_cBlocks = _rcBlockInfo.m_ocBlocks_anims[0];
                                    }
                                }
                            }
                            break;
                        }
                    }
                    

                }
            }
        }

        /// <summary>
        /// Returns the first active chip whose box overlaps a box of half-width f32w_h and
        /// half-height f32h_h centred on rsPos, whatever its flags. The first match in active-array
        /// order wins, not the nearest one.
        /// </summary>
        public bool checkColliMapChip(ref Vector3 rsPos, float f32w_h, float f32h_h, out clsMapChip rcMapChip_out)
        {
            for (int i = 0; i < m_s32Visibles_update2; ++i) {
                clsMapChip _rcMapChip = _m_cMapChip_list_active_update[i];
                clsBlocks rcBlocks = _rcMapChip.m_cBlocks;

                // Edges are compared strictly. For example, a chip at X 0 with half-width 8 and a
                // probe at X 16 with half-width 8 gives 8 > 8, which is false, so boxes that
                // merely touch do not collide.
                if (_rcMapChip.m_sPos.X + rcBlocks.s32BdX_h > rsPos.X - f32w_h &&
                    _rcMapChip.m_sPos.X - rcBlocks.s32BdX_h < rsPos.X + f32w_h &&
                    _rcMapChip.m_sPos.Y + rcBlocks.s32BdY_h > rsPos.Y - f32h_h &&
                    _rcMapChip.m_sPos.Y - rcBlocks.s32BdY_h < rsPos.Y + f32h_h
                ) {
                    rcMapChip_out = _rcMapChip;
                    return true;
                }
            }

            rcMapChip_out = null;
            return false;
        }

        /// <summary>
        /// Same overlap test, restricted to chips flagged visible for update whose block info has
        /// the u32HitBlockState bit. The probing chip is not excluded.
        /// </summary>
        public bool checkColliMapChip_visible_update(ref Vector3 rsPos, float f32w_h, float f32h_h, out clsMapChip rcMapChip_out, uint u32HitBlockState)
        {

            for (int i = 0; i < m_s32Visibles_update2; ++i) {
                clsMapChip _rcMapChip = _m_cMapChip_list_active_update[i];
                clsBlockInfo _rcBlockInfos = _rcMapChip.m_orcBlockInfo;
                if(_rcMapChip.m_bVisible_update && clskMisc.checkBit_b(_rcBlockInfos.m_ou32BlockState, u32HitBlockState)) { 
                    clsBlocks rcBlocks = _rcMapChip.m_cBlocks;

                    if (_rcMapChip.m_sPos.X + rcBlocks.s32BdX_h > rsPos.X - f32w_h &&
                        _rcMapChip.m_sPos.X - rcBlocks.s32BdX_h < rsPos.X + f32w_h &&
                        _rcMapChip.m_sPos.Y + rcBlocks.s32BdY_h > rsPos.Y - f32h_h &&
                        _rcMapChip.m_sPos.Y - rcBlocks.s32BdY_h < rsPos.Y + f32h_h
                    ) {
                        rcMapChip_out = _rcMapChip;
                        return true;
                    }
                }
            }

            rcMapChip_out = null;
            return false;
        }

        /// <summary>
        /// Adds the exclusion of rcMapChip itself, which moving chips need because they are in the
        /// active set and usually carry the flag they test for.
        /// </summary>
        public bool checkColliMapChip_visible_update(clsMapChip rcMapChip, ref Vector3 rsPos, float f32w_h, float f32h_h, out clsMapChip rcMapChip_out, uint u32HitBlockState)
        {

            for (int i = 0; i < m_s32Visibles_update2; ++i) {
                clsMapChip _rcMapChip = _m_cMapChip_list_active_update[i];
                clsBlockInfo _rcBlockInfos = _rcMapChip.m_orcBlockInfo;
                if (_rcMapChip.m_bVisible_update && clskMisc.checkBit_b(_rcBlockInfos.m_ou32BlockState, u32HitBlockState) && _rcMapChip != rcMapChip) { 
                    clsBlocks rcBlocks = _rcMapChip.m_cBlocks;

                    if (_rcMapChip.m_sPos.X + rcBlocks.s32BdX_h > rsPos.X - f32w_h &&
                        _rcMapChip.m_sPos.X - rcBlocks.s32BdX_h < rsPos.X + f32w_h &&
                        _rcMapChip.m_sPos.Y + rcBlocks.s32BdY_h > rsPos.Y - f32h_h &&
                        _rcMapChip.m_sPos.Y - rcBlocks.s32BdY_h < rsPos.Y + f32h_h
                    ) {
                        rcMapChip_out = _rcMapChip;
                        return true;
                    }
                }
            }

            rcMapChip_out = null;
            return false;
        }

        /// <summary>
        /// Also skips chips whose state has the u32MaskMapChipState bit, for example ST___HOLD so
        /// that a carried box does not count as an obstacle.
        /// </summary>
        public bool checkColliMapChip_visible_update(clsMapChip rcMapChip, ref Vector3 rsPos, float f32w_h, float f32h_h, out clsMapChip rcMapChip_out, uint u32HitBlockState, uint u32MaskMapChipState)
        {

            for (int i = 0; i < m_s32Visibles_update2; ++i) {
                clsMapChip _rcMapChip = _m_cMapChip_list_active_update[i];
                clsBlockInfo _rcBlockInfos = _rcMapChip.m_orcBlockInfo;
                if (_rcMapChip.m_bVisible_update && clskMisc.checkBit_b(_rcBlockInfos.m_ou32BlockState, u32HitBlockState) && !_rcMapChip.checkState(u32MaskMapChipState) && _rcMapChip != rcMapChip) { 
                    clsBlocks rcBlocks = _rcMapChip.m_cBlocks;

                    if (_rcMapChip.m_sPos.X + rcBlocks.s32BdX_h > rsPos.X - f32w_h &&
                        _rcMapChip.m_sPos.X - rcBlocks.s32BdX_h < rsPos.X + f32w_h &&
                        _rcMapChip.m_sPos.Y + rcBlocks.s32BdY_h > rsPos.Y - f32h_h &&
                        _rcMapChip.m_sPos.Y - rcBlocks.s32BdY_h < rsPos.Y + f32h_h
                    ) {
                        rcMapChip_out = _rcMapChip;
                        return true;
                    }
                }
            }

            rcMapChip_out = null;
            return false;
        }

        /// <summary>
        /// Searches the same update set but accepts only chips that passed the render clip in the
        /// last gather, so off-screen chips that are still updated are ignored.
        /// </summary>
        public bool checkColliMapChip_visible_render(ref Vector3 rsPos, float f32w_h, float f32h_h, out clsMapChip rcMapChip_out, uint u32HitBlockState)
        {

            for (int i = 0; i < m_s32Visibles_update2; ++i) {
                clsMapChip _rcMapChip = _m_cMapChip_list_active_update[i];
                clsBlockInfo _rcBlockInfos = _rcMapChip.m_orcBlockInfo;
                if (_rcMapChip.m_bVisible_render && clskMisc.checkBit_b(_rcBlockInfos.m_ou32BlockState, u32HitBlockState)) { 
                    clsBlocks rcBlocks = _rcMapChip.m_cBlocks;

                    if (_rcMapChip.m_sPos.X + rcBlocks.s32BdX_h > rsPos.X - f32w_h &&
                        _rcMapChip.m_sPos.X - rcBlocks.s32BdX_h < rsPos.X + f32w_h &&
                        _rcMapChip.m_sPos.Y + rcBlocks.s32BdY_h > rsPos.Y - f32h_h &&
                        _rcMapChip.m_sPos.Y - rcBlocks.s32BdY_h < rsPos.Y + f32h_h
                    ) {
                        rcMapChip_out = _rcMapChip;
                        return true;
                    }
                }
            }

            rcMapChip_out = null;
            return false;
        }

        /// <summary>
        /// Render-visible variant with a state mask but without self-exclusion.
        /// </summary>
        public bool checkColliMapChip_visible_render(ref Vector3 rsPos, float f32w_h, float f32h_h, out clsMapChip rcMapChip_out, uint u32HitBlockState, uint u32MaskMapChipState)
        {

            for (int i = 0; i < m_s32Visibles_update2; ++i) {
                clsMapChip _rcMapChip = _m_cMapChip_list_active_update[i];
                clsBlockInfo _rcBlockInfos = _rcMapChip.m_orcBlockInfo;
                if (_rcMapChip.m_bVisible_render && clskMisc.checkBit_b(_rcBlockInfos.m_ou32BlockState, u32HitBlockState) && !_rcMapChip.checkState(u32MaskMapChipState)) { 
                    clsBlocks rcBlocks = _rcMapChip.m_cBlocks;

                    if (_rcMapChip.m_sPos.X + rcBlocks.s32BdX_h > rsPos.X - f32w_h &&
                        _rcMapChip.m_sPos.X - rcBlocks.s32BdX_h < rsPos.X + f32w_h &&
                        _rcMapChip.m_sPos.Y + rcBlocks.s32BdY_h > rsPos.Y - f32h_h &&
                        _rcMapChip.m_sPos.Y - rcBlocks.s32BdY_h < rsPos.Y + f32h_h
                    ) {
                        rcMapChip_out = _rcMapChip;
                        return true;
                    }
                }
            }

            rcMapChip_out = null;
            return false;
        }

        /// <summary>
        /// Render-visible variant with self-exclusion but without a state mask.
        /// </summary>
        public bool checkColliMapChip_visible_render(clsMapChip rcMapChip, ref Vector3 rsPos, float f32w_h, float f32h_h, out clsMapChip rcMapChip_out, uint u32HitBlockState)
        {

            for (int i = 0; i < m_s32Visibles_update2; ++i) {
                clsMapChip _rcMapChip = _m_cMapChip_list_active_update[i];
                clsBlockInfo _rcBlockInfos = _rcMapChip.m_orcBlockInfo;
                if (_rcMapChip.m_bVisible_render && clskMisc.checkBit_b(_rcBlockInfos.m_ou32BlockState, u32HitBlockState) && _rcMapChip != rcMapChip) { 
                    clsBlocks rcBlocks = _rcMapChip.m_cBlocks;

                    if (_rcMapChip.m_sPos.X + rcBlocks.s32BdX_h > rsPos.X - f32w_h &&
                        _rcMapChip.m_sPos.X - rcBlocks.s32BdX_h < rsPos.X + f32w_h &&
                        _rcMapChip.m_sPos.Y + rcBlocks.s32BdY_h > rsPos.Y - f32h_h &&
                        _rcMapChip.m_sPos.Y - rcBlocks.s32BdY_h < rsPos.Y + f32h_h
                    ) {
                        rcMapChip_out = _rcMapChip;
                        return true;
                    }
                }
            }

            rcMapChip_out = null;
            return false;
        }

        /// <summary>
        /// Handles a hit on a chip. Only chips with BS___MELEE react. Boxes crack or break and drop
        /// what their BS___ADD_ flags name, some enemies and treasures take several hits, and other
        /// melee chips break only when bMelee is true. Every change goes through the add and kill
        /// queues.
        /// </summary>
        public void changeMapChip(clsMapChip rcMapChip, bool bMelee, clskMisc.enmDir eDir)
        {
            // Chips without BS___MELEE, including walls and fixed boxes, ignore the hit entirely;
            // nothing is spawned, played or counted.
            if (!clskMisc.checkBit_b(rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___MELEE)) {
                return;
            }

            clsBlockInfo rcBlockInfo = rcMapChip.m_orcBlockInfo;

            // すでにkillされていた場合
            if (0 < m_cMapChip_list_kill.Count) {
                // A chip already queued this frame is ignored, so two hits in the same frame
                // cannot spawn two drops or give a reward twice.
                foreach (clsMapChip _rcMapChip in m_cMapChip_list_kill) {
                    if (_rcMapChip == rcMapChip) {
                        return;
                    }
                }
            }

            switch (rcBlockInfo.m_oeBlockType) {
            // First hit on an intact box: it is replaced by a BOX_1 at the same position that is
            // given this chip's block-state flags, so whatever drop the box carries survives until
            // the second hit.
            case clsBlockInfo.enmBlockType.BT___OBJ_BOX_0: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_BROKEN, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, eDir);
                    m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___OBJ_BOX_1, rcMapChip.m_orcBlockInfo.m_ou32BlockState, 0));
                    m_rcPeripheral.setVibLR(5, 1.0f);
                    m_rcSoundMgr.play("se_broken_0");
                    m_cMapChip_list_kill.Add(rcMapChip);
                }
                break;
            // Second hit: the cracked box drops at most one item, chosen by the first matching
            // flag in the order coin 10, coin 50, coin 100, cog tag, rainbow. A box with none of
            // these flags just breaks.
            case clsBlockInfo.enmBlockType.BT___OBJ_BOX_1: {
                m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_BROKEN, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, eDir);
                    if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_COIN_10)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_COIN_10));
                    }
                    else if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_COIN_50)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_COIN_50));
                    }
                    else if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_COIN_100)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_COIN_100));
                    }
                    else if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_COG_TAG)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_COG_TAG_0));
                    }
                    else if(clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_RAINBOW)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_RAINBOW_0));
                    }
                    m_rcPeripheral.setVibLR(5, 1.0f); 
                    m_rcSoundMgr.play("se_broken_1");
                    m_cMapChip_list_kill.Add(rcMapChip);
                }
                break;
            // Clear boxes break on the first hit without a break particle and can also leave a
            // fixed box behind through BS___ADD_BOX_FIX, checked last.
            case clsBlockInfo.enmBlockType.BT___OBJ_BOX_CLEAR_0: {
                if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_COIN_10)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_COIN_10));
                    }
                    else if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_COIN_50)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_COIN_50));
                    }
                    else if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_COIN_100)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_COIN_100));
                    }
                    else if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_COG_TAG)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_COG_TAG_0));
                    }
                    else if(clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_RAINBOW)) {
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___ITEM_RAINBOW_0));
                    }
                    else if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ADD_BOX_FIX)) { 
                        m_cMapChip_list_add.Add(new clsMapChip(ref rcMapChip.m_sPos, clsBlockInfo.enmBlockType.BT___OBJ_BOX_FIX_0));
                    }
                    m_rcPeripheral.setVibLR(5, 1.0f); 
                    m_rcSoundMgr.play("se_broken_1");
                    m_cMapChip_list_kill.Add(rcMapChip);
                }
                break;
            // Counts hits in m_f32Value. Starting from 0, the first hit only turns the enemy
            // around and the second hit removes it.
            case clsBlockInfo.enmBlockType.BT___ENEMY_DEKENA_0: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_BROKEN, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, eDir);
                    rcMapChip.m_f32Value += 1.0f;
                    m_rcPeripheral.setVibLR(5, 1.0f);
                    if (2.0f <= rcMapChip.m_f32Value) { 
                        m_rcSoundMgr.play("se_broken_1");
                        m_cMapChip_list_kill.Add(rcMapChip);
                    }
                    else {
                        rcMapChip.xorState(clsEntity.ST___RIGHT_DIR);
                        m_rcSoundMgr.play("se_broken_0");
                    }
                }
                break;
            // Switches to the second frame and counts hits; from the tenth hit on, each hit hands
            // the chip to the player's treasure handling. The chip is not queued for removal here.
            case clsBlockInfo.enmBlockType.BT___OBJ_TREASURE_1: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_BROKEN, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, eDir);
                    rcMapChip.m_f32Value += 1.0f;
                    m_rcPeripheral.setVibLR(5, 1.0f);
                    rcMapChip.m_cBlocks = rcBlockInfo.m_ocBlocks_anims[1];
                    if (10.0f <= rcMapChip.m_f32Value) { 
                        m_rcPlayer.setGetItem_treasure(rcMapChip);
                        m_rcSoundMgr.play("se_broken_1");
                    }
                    else {
                        m_rcSoundMgr.play("se_broken_0");
                    }
                }
                break;
            // Remaining melee chips break only on a real melee hit, and enemy-flagged ones add 5
            // to the score first. With bMelee false they are left unchanged.
            default: {
                    if(bMelee) {
                        if (clskMisc.checkBit_b(rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ENEMY)) {
                                m_rcPlayer.s32Score += 5;
                        }

                        m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_BROKEN, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, eDir);
                        m_rcPeripheral.setVibLR(5, 1.0f);
                        m_rcSoundMgr.play("se_broken_1");
                        m_cMapChip_list_kill.Add(rcMapChip);
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Handles the player touching a chip. It applies the pickup or interaction for the chip's
        /// type and returns whether the contact was consumed. A true result does not always mean
        /// the chip is removed: treasures and a coin 100 touched while the player has ST___GET stay
        /// in place.
        /// </summary>
        public bool getStateMapChip(clsMapChip rcMapChip)
        {
            // すでにkillされていた場合
            if (0 < m_cMapChip_list_kill.Count) {
                // A chip already queued for removal still reports true, so the caller treats it as
                // taken without applying its effect again.
                foreach (clsMapChip _rcMapChip in m_cMapChip_list_kill) {
                    if (_rcMapChip == rcMapChip) {
                        return true;
                    }
                }
            }

            switch (rcMapChip.m_orcBlockInfo.m_oeBlockType) {
            case clsBlockInfo.enmBlockType.BT___ITEM_COIN_10: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.s32Score += 10;
                    m_rcPlayer.s32Coins += 10;
                    m_rcPeripheral.setVibLR(4, 1.0f);
                    m_cMapChip_list_kill.Add(rcMapChip);
                    return true;
                }
            case clsBlockInfo.enmBlockType.BT___ITEM_COIN_50: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.s32Score += 50;
                    m_rcPlayer.s32Coins += 50;
                    m_rcPeripheral.setVibLR(4, 1.0f);
                    m_cMapChip_list_kill.Add(rcMapChip);
                    return true;
                }
            case clsBlockInfo.enmBlockType.BT___ITEM_COIN_100: {
                    // A 100-coin is only collected while the player lacks ST___GET, but the
                    // contact is reported as consumed either way.
                    if (!m_rcPlayer.checkState(clsEntity.ST___GET)) { 
                        m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                        m_rcPlayer.s32Score += 100;
                        m_rcPlayer.s32Coins += 100;
                        m_rcPeripheral.setVibLR(4, 1.0f);
                        m_cMapChip_list_kill.Add(rcMapChip);
                    }
                    return true;
                }
            case clsBlockInfo.enmBlockType.BT___ITEM_COG_TAG_0: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.s32Score += 1000;
                    m_rcPlayer.s32Tags += 1;
                    m_rcPlayer.s32Coins += 1000;
                    m_rcPeripheral.setVibLR(7, 1.0f);
                    m_rcSoundMgr.play("se_getItem_3");
                    m_cMapChip_list_kill.Add(rcMapChip);
                    return true;
                }
            case clsBlockInfo.enmBlockType.BT___ITEM_ONIGIRI_0: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.s32Score += 100;
                    m_rcPlayer.f32Hp = clsPlayer.m_of32Param_MaxHp;
                    m_rcPeripheral.setVibLR(7, 1.0f);
                    m_rcSoundMgr.play("se_getItem_0");
                    m_cMapChip_list_kill.Add(rcMapChip);
                    return true;
                }
            case clsBlockInfo.enmBlockType.BT___ITEM_RAINBOW_0: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.s32Score += 100;
                    m_rcPeripheral.setVibLR(7, 1.0f);
                    m_rcSoundMgr.play("se_rainbow_0");
                    m_cMapChip_list_kill.Add(rcMapChip);
                    m_rcPlayer.setGetItem_rainbow(rcMapChip);
                    return true;
                }
            // Doors need a key. One key is spent, the door is removed and clsStorage is asked to
            // delete it; without a key the method returns false.
            case clsBlockInfo.enmBlockType.BT___OBJ_DOOR_0: {
                    if (0 < m_rcPlayer.s32Keys) {
                        m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                        m_rcPeripheral.setVibLR(7, 1.0f);
                        m_rcPlayer.s32Keys -= 1;
                        m_rcPlayer.s32Score += 100;
                        m_rcSoundMgr.play("se_open_0");
                        m_cMapChip_list_kill.Add(rcMapChip);
                        clsStorage.RS().deleteMapChip(rcMapChip);
                        return true;
                    }
                    return false;
                }
            // Needs and spends a key like a door, but the chip is not queued for removal here and
            // clsStorage is not told to delete it.
            case clsBlockInfo.enmBlockType.BT___OBJ_TREASURE_0: {
                    if (0 < m_rcPlayer.s32Keys) {
                        m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                        m_rcPlayer.setGetItem_treasure(rcMapChip);
                        m_rcPlayer.s32Keys -= 1;
                        return true;
                    }
                    return false;
                }
            // TREASURE_3 and TREASURE_4 need no key and are passed straight to the player's
            // treasure handling.
            case clsBlockInfo.enmBlockType.BT___OBJ_TREASURE_3: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.setGetItem_treasure(rcMapChip);
                    return true;
                }
            case clsBlockInfo.enmBlockType.BT___OBJ_TREASURE_4: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.setGetItem_treasure(rcMapChip);
                    return true;
                }
            // Records the check point position on the player, removes the marker and asks
            // clsStorage for a save.
            case clsBlockInfo.enmBlockType.BT___ITEM_CHECK_POINT_0: {
                    m_rcPlayer.sPos_checkPoint_0 = rcMapChip.m_sPos;
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPeripheral.setVibLR(7, 1.0f);
                    m_rcSoundMgr.play("se_fanfare_1");
                    m_cMapChip_list_kill.Add(rcMapChip);
                    clsStorage.RS().reqSave();
                    return true;
                }
            // Besides the key and 500 points, the key is deleted through clsStorage and the HUD's
            // black belt frame value is set to 240.
            case clsBlockInfo.enmBlockType.BT___ITEM_KEY_0: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.s32Score += 500;
                    m_rcPlayer.s32Keys += 1;
                    m_rcPeripheral.setVibLR(7, 1.0f);
                    m_rcSoundMgr.play("se_getItem_2");
                    m_cMapChip_list_kill.Add(rcMapChip);
                    clsStorage.RS().deleteMapChip(rcMapChip);
                    clsHud.RS().s32RenderBlackBeltFrame = 240;
                    return true;
                }
            // The collectable grass alternates between two break sounds depending on the parity of
            // the game count at pickup.
            case clsBlockInfo.enmBlockType.BT___OBJ_GRASS_3: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPlayer.s32Score += 10;
                    m_cMapChip_list_kill.Add(rcMapChip);
                    m_rcPeripheral.setVibLR(7, 1.0f);

                    // 適当に音を出す (btn play)
                    if ((m_rcSys.s32GameCnt & 1) == 0) {
                        m_rcSoundMgr.play("se_broken_0");
                    }
                    else { 
                        m_rcSoundMgr.play("se_broken_1");
                    }
                    return true;

                }
            case clsBlockInfo.enmBlockType.BT___ITEM_JET_PACK_0: {
                    m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                    m_rcPeripheral.setVibLR(7, 1.0f);
                    m_rcPlayer.setGetItem_jetpack(rcMapChip);
                    m_rcSoundMgr.play("se_getItem_0");
                    m_cMapChip_list_kill.Add(rcMapChip);
                    return true;
                }
            // Manual signs are taken on touch with only a particle. Every other type not listed
            // falls through and returns false.
            default: {
                    if (clskMisc.checkBits_b(rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___MANUAL)) {
                        m_rcParticleMgr.add(clsParticleMgr.enmType.TP___COPY_GET, ref rcMapChip.m_sPos, rcMapChip.m_cBlocks, clskMisc.enmDir.DIR___NONE);
                        m_cMapChip_list_kill.Add(rcMapChip);
                        return true;
                    }
                }
                break;
            }
            return false;
        }

        /// <summary>
        /// Order matters here. The singleton is published first, the shared managers are cached,
        /// every block info is created, the content is loaded, and last the active-set references
        /// are pointed at their backing fields.
        /// </summary>
        public clsWorldEditorMgr()
        {
            // Published before anything else, so code reached from the calls below can already
            // obtain this instance through RS().
            clsWorldEditorMgr.t_cSingletonInstance = this;

            m_rcRender3d = clskRender3d.RS();
            m_rcRender2d = clskRender2d.RS();
            m_rcEffect = m_rcSys.cEffect;
            m_rcCamera = clsCamera.RS();
            m_rcPeripheral = clskPeripheral.RS();
            m_rcGameMgr = clsGameMgr.RS();
            m_rcParticleMgr = clsParticleMgr.RS();
            m_rcPlayer = clsPlayer.RS();
            m_rcSoundMgr = clsSoundMgr.RS();

            // インスタンス生成
            foreach (clsBlockInfo _rcBlockInfo in this.ocBlockInfos) {
                // Every row of the block table is created, including rows that share a block type
                // but differ in flags.
                _rcBlockInfo.create();
            }

            // Runs after the block infos are created and before the active references are set.
            load();

            // update対象とrender対象を初期状態に戻す
            this.m_cMapChip_list_active_update = this.m_cMapChip_list_active_update0;
            // Until these assignments the active references are null, so updateMapChip, the
            // collision queries and renderMapChip cannot run earlier.
            this.m_cMapChip_list_active_render = this.m_cMapChip_list_active_render0;
            this._m_cMapChip_list_active_update = this._m_cMapChip_list_active_update0;
            this._m_cMapChip_list_active_render = this._m_cMapChip_list_active_render0;
        }

        /// <summary>
        /// Returns the instance stored by the most recent constructor call, after asserting that
        /// one exists.
        /// </summary>
        public static clsWorldEditorMgr RS()
        {
            clskMisc.SUPER_ASSERT(t_cSingletonInstance != null, 0x12539987, "not exsit Singleton");
            return clsWorldEditorMgr.t_cSingletonInstance;
        }

        /// <summary>
        /// Empties only the master list. Portal lists, the add and kill queues and the active
        /// arrays keep their references, so chips already gathered or held by a portal remain
        /// reachable through them.
        /// </summary>
        public void clearMapChip() { 
            m_cMapChip_list.Clear();                                // <-ここ注意
        }

        /// <summary>
        /// Draws the chips from the last gather in three passes: opaque and held chips at once,
        /// then particles with depth reads only, then the BS___ALPHA chips collected on the way. It
        /// uses the counts from the last updateMapChip, so it must follow that call within the
        /// frame.
        /// </summary>
        public void renderMapChip()
        {
            clsBlocks rcBlocks;

            for (int i = 0; i < m_s32Visibles_render; ++i) {
                clsMapChip _rcMapChip = _m_cMapChip_list_active_render[i];

                // Held chips are drawn through the shared hold scale, which shrinks while the
                // player has ST___HOLD and grows back while the player has ST___PUT.
                if (_rcMapChip.checkState(clsEntity.ST___HOLD)) { 
                    // プレイヤー所持時は小さくする
                    rcBlocks = _rcMapChip.m_cBlocks;
                    if (m_rcPlayer.checkState(clsEntity.ST___HOLD)) {
                        // The check comes before the step, so from 1.0 the scale goes 0.94, 0.88 …
                        // 0.52 and then 0.46, ending just under the minimum.
                        if (fHOLD_SCALE_MIN < m_f32HoldScale) {
                            m_f32HoldScale -= 0.06f;
                        }
                    }
                    else if(m_rcPlayer.checkState(clsEntity.ST___PUT)) {
                        if (m_f32HoldScale < 1.0f) {
                            m_f32HoldScale += 0.06f;
                        }
                    }
                    
                    // 座標系をいじる
                    Matrix sTempMat = Matrix.CreateScale(m_f32HoldScale) * _rcMapChip.m_sWorldMatrix;
                    // The scale is applied before the world matrix, so the chip shrinks around its
                    // own local origin rather than around the world origin.
                    rcBlocks.render(ref sTempMat);
                }
                else if (clskMisc.checkBit_b(_rcMapChip.m_orcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___ALPHA)) {
                    // 透過する類の物は後で描画する
                    m_cMapChip_list_alpha.Add(_rcMapChip);
                }
                else {
                    // Chips that are neither held nor BS___ALPHA are drawn at once with the world
                    // matrix set by their update.
                    rcBlocks = _rcMapChip.m_cBlocks;
                    rcBlocks.render(ref _rcMapChip.m_sWorldMatrix);
                }
            }

            // パーティクル
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            // Particles are drawn with DepthRead, which tests against the depth buffer without
            // writing to it, so they are hidden behind solid chips without hiding the transparent
            // chips drawn next.
            m_rcParticleMgr.render();
            // The default depth state is restored before the transparent chips, so they test and
            // write depth as usual.
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // 透過する類の物はここで描画
            foreach (clsMapChip _rcMapChip in m_cMapChip_list_alpha) {
                rcBlocks = _rcMapChip.m_cBlocks;
                rcBlocks.render(ref _rcMapChip.m_sWorldMatrix);
            }
            // Cleared every call, so a chip is drawn in the alpha pass only in the frame in which
            // it was collected.
            m_cMapChip_list_alpha.Clear();
        }

        #region PROP:
        /// <summary>
        /// These properties hand out the live internal lists, not copies, so outside code that adds
        /// to the add or kill list feeds the same queues that update_add_kill drains.
        /// </summary>
        public List<clsMapChip> cMapChip_list
        {
            get { return m_cMapChip_list; }
        }

        public List<clsMapChip> cMapChip_list_add
        {
            get { return m_cMapChip_list_add; }
        }

        public List<clsMapChip> cMapChip_list_kill
        {
            get { return m_cMapChip_list_kill; }
        }

        /// <summary>
        /// Exposes the instance table; the constructor reads it through this property.
        /// </summary>
        public clsBlockInfo[] ocBlockInfos
        {
            get { return t_ocBlockInfos; }
        }

        /// <summary>
        /// Count of chips that passed the update clip in the last gather, including those later
        /// dropped as off-screen BS___UPDATE_EQ_RENDER chips.
        /// </summary>
        public int s32Visibles_update
        {
            get { return m_s32Visibles_update; }
        }

        public int s32Visibles_update2
        {
            get { return m_s32Visibles_update2; }
        }

        public int s32Visibles_render
        {
            get { return m_s32Visibles_render; }
        }

        #endregion

        /// <summary>
        /// Finds the first chip in the master list that lies strictly inside no portal, moves
        /// m_sCursorPos onto it and plays a cursor sound. If every chip lies inside some portal, it
        /// plays a different sound and leaves the cursor unchanged.
        /// </summary>
        private void findFreeMapChip()
        {
            bool bFind;
            foreach (clsMapChip _rcMapChip in m_cMapChip_list) {
                bFind = false;
                foreach (clsPortal _rcPortal in m_cPortal_list) {
                    // 範囲内かどうか
                    if (_rcPortal.m_sPos_end.X > _rcMapChip.m_sPos.X &&
                        _rcPortal.m_sPos_start.X < _rcMapChip.m_sPos.X &&
                        _rcPortal.m_sPos_start.Y > _rcMapChip.m_sPos.Y &&
                        _rcPortal.m_sPos_end.Y < _rcMapChip.m_sPos.Y
                    ) {
                        bFind = true;
                        break;
                    }
                }

                // すべてのポータルにがなければ、ここ
                if (!bFind) {
                    // Only the first such chip in list order is reported; calling again finds the
                    // same chip until it is moved or placed in a portal.
                    m_sCursorPos = _rcMapChip.m_sPos;
                    m_rcSoundMgr.play("se_adv_cursor_0");
                    return;
                }
            }

            // 発見できなかった
            m_rcSoundMgr.play("se_adv_no_0");
        }

        #region PROP:
        /// <summary>
        /// Live portal list; the caller must fill it before listMapChipsInPortal, and its order
        /// decides which of several overlapping portals receives a new chip.
        /// </summary>
        public List<clsPortal> cPortal_list
        {
            get { return m_cPortal_list; }
        }
        #endregion

        #region INNER

        /// <summary>
        /// Gathers without portals, clip-testing every chip in the master list with the same update
        /// and render rules as gatherActiveInside_portal. The differences are that the update
        /// margins are not enlarged for big chips and the render margins are enlarged by a fixed
        /// 1.1 instead of g_ofClipK_BigSize30. It does not reset the counts, so a caller must zero
        /// them first as gatherActiveMapChip does.
        /// </summary>
        private void gatherActiveInside_def()
        {
            // とりあえずとめたので普通に対応している
            const float f32opt_update_w = clsGame1.g_ofClipK_updateX;                        // 余分な判定をyureで確保する
            // The margins are constants copied from clsGame1 so that they are fixed at compile
            // time.
            const float f32opt_update_h = clsGame1.g_ofClipK_updateY;                        // 余分な判定をyureで確保する 横幅で切ってるから調整
            const float f32opt_render_w = clsGame1.g_ofClipK_renderX;                       // 余分な判定をyureで確保する
            const float f32opt_render_h = clsGame1.g_ofClipK_renderY;

            clsBlockInfo rcBlockInfo;
            float f32w, f32h;
            foreach (clsMapChip _rcMapChip in m_cMapChip_list) {
                rcBlockInfo = _rcMapChip.m_orcBlockInfo;
                
                // 1 update
                if (!clskMisc.get2d2Clip(ref _rcMapChip.m_sPos, f32opt_update_w, f32opt_update_h) && !clskMisc.checkBits_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___WALK_INF)) {
                    _rcMapChip.m_bVisible_update = false;
                }
                else {
                    _rcMapChip.m_bVisible_update = true;        // <- active_update2
                    ++m_s32Visibles_update;

                    f32w = f32opt_render_w;
                    f32h = f32opt_render_h;
                    // Chips with a half-height over 30 get a 10% larger render margin, so large
                    // objects are not clipped while part of them is still on screen.
                    if (30 < _rcMapChip.m_cBlocks.s32BdY_h) {
                        f32w *= 1.1f;
                        f32h *= 1.1f;
                    }

                    // render判定
                    if (!clskMisc.get2d2Clip(ref _rcMapChip.m_sPos, f32w, f32h)) {
                        _rcMapChip.m_bVisible_render = false;
                        if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___UPDATE_EQ_RENDER)) { 
                            // gatherActive2を通さない
                            _rcMapChip.m_bVisible_update = false;   // <- active_update2
                            continue;
                        }               
                    }
                    else {
                        _rcMapChip.m_bVisible_render = true;    // <- active_update
                    }
                    // The chip is stored in the update array only after the render test, so an
                    // off-screen BS___UPDATE_EQ_RENDER chip never reaches it.
                    _m_cMapChip_list_active_update[m_s32Visibles_update2] = _rcMapChip;
                    ++m_s32Visibles_update2;

                    if (_rcMapChip.m_bVisible_render) { 
                        _rcMapChip.m_bVisible_render = true;    // <- active_update
                        _m_cMapChip_list_active_render[m_s32Visibles_render] = _rcMapChip;
                        ++m_s32Visibles_render;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers through portals. Only portals whose rectangle overlaps a box around the camera
        /// target are marked active, and only their chips are clip-tested. Each chip that passes
        /// goes into the update array, and into the render array too when it is also on screen.
        /// Portals outside the box are marked inactive, which update_add_kill relies on.
        /// </summary>
        private void gatherActiveInside_portal()
        {
            // とりあえずとめたので普通に対応している
            const float f32opt_update_w = clsGame1.g_ofClipK_updateX;                        // 余分な判定をyureで確保する
            const float f32opt_update_h = clsGame1.g_ofClipK_updateY;                        // 余分な判定をyureで確保する 横幅で切ってるから調整
            const float f32opt_render_w = clsGame1.g_ofClipK_renderX;                       // 余分な判定をyureで確保する
            const float f32opt_render_h = clsGame1.g_ofClipK_renderY;

            // カメラから視錐台を求める
            float f32Left = m_rcCamera.sTargetVec.X - clsGame1.g_ofPortalRangeX;
            // The box extends g_ofPortalRangeX to each side and g_ofPortalRangeY up and down from
            // the camera target. For example, a target at X 100 with a range of 50 admits portals
            // reaching past X 50 on the left and starting before X 150 on the right.
            float f32Right = m_rcCamera.sTargetVec.X + clsGame1.g_ofPortalRangeX;
            float f32Bottom = m_rcCamera.sTargetVec.Y - clsGame1.g_ofPortalRangeY;
            float f32Top = m_rcCamera.sTargetVec.Y + clsGame1.g_ofPortalRangeY;

            clsBlockInfo rcBlockInfo;
            float f32w, f32h;
            foreach (clsPortal _rcPortal in m_cPortal_list) {
                // 範囲内かどうか
                if(_rcPortal.m_sPos_end.X > f32Left &&
                    _rcPortal.m_sPos_start.X < f32Right &&
                    _rcPortal.m_sPos_start.Y > f32Bottom &&
                    _rcPortal.m_sPos_end.Y < f32Top
                ) {
                    // The active flag is rewritten every frame, so only portals overlapping the
                    // box in the latest gather count as active.
                    _rcPortal.m_bActive = true;

                    foreach (clsMapChip _rcMapChip in _rcPortal.m_cMapChips_list) {
                        f32w = f32opt_update_w;
                        f32h = f32opt_update_h;
                        // Big chips get both margins multiplied by g_ofClipK_BigSize30, so a chip
                        // with half-height over 30 is kept a little further off screen.
                        if (30 < _rcMapChip.m_cBlocks.s32BdY_h) {
                            f32w *= clsGame1.g_ofClipK_BigSize30;
                            f32h *= clsGame1.g_ofClipK_BigSize30;
                        }
                        rcBlockInfo = _rcMapChip.m_orcBlockInfo;

                        // 1 update
                        if (!clskMisc.get2d2Clip(ref _rcMapChip.m_sPos, f32w, f32h) && !clskMisc.checkBits_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___WALK_INF)) {
                            // Chips outside the update margin are skipped unless they have
                            // BS___WALK_INF, which keeps movers such as flying enemies and fire
                            // balls running anywhere inside an active portal.
                            _rcMapChip.m_bVisible_update = false;
                        }
                        else {
                            _rcMapChip.m_bVisible_update = true;        // <- active_update2
                            ++m_s32Visibles_update;

                            f32w = f32opt_render_w;
                            f32h = f32opt_render_h;
                            if (30 < _rcMapChip.m_cBlocks.s32BdY_h) {
                                f32w *= clsGame1.g_ofClipK_BigSize30;
                                f32h *= clsGame1.g_ofClipK_BigSize30;
                            }

                            // render判定
                            if (!clskMisc.get2d2Clip(ref _rcMapChip.m_sPos, f32w, f32h)) {
                                _rcMapChip.m_bVisible_render = false;
                                // Off-screen chips flagged BS___UPDATE_EQ_RENDER (collectables,
                                // grass, trees, ladders, ropes) are dropped from the update set as
                                // well, so they neither animate nor collide while unseen.
                                if (clskMisc.checkBit_b(rcBlockInfo.m_ou32BlockState, clsBlockInfo.BS___UPDATE_EQ_RENDER)) { 
                                    // gatherActive2を通さない
                                    _rcMapChip.m_bVisible_update = false;   // <- active_update2
                                    // This continue skips only the array store; the update counter
                                    // has already been incremented above.
                                    continue;
                                }               
                            }
                            else {
                                _rcMapChip.m_bVisible_render = true;    // <- active_update
                            }
                            // A chip listed in two overlapping active portals is stored twice and
                            // also counts twice toward the limit of RESERVE_ACTIVES.
                            _m_cMapChip_list_active_update[m_s32Visibles_update2] = _rcMapChip;
                            ++m_s32Visibles_update2;

                            if (_rcMapChip.m_bVisible_render) { 
                                _rcMapChip.m_bVisible_render = true;    // <- active_update
                                _m_cMapChip_list_active_render[m_s32Visibles_render] = _rcMapChip;
                                ++m_s32Visibles_render;
                            }
                        }
                    }
                }
                else {
                    // Inactive portals keep their chip lists, but none of those chips is updated,
                    // drawn or removed through the kill queue until the portal becomes active
                    // again.
                    _rcPortal.m_bActive = false;
                }
            }
        }

        #endregion

        // アクティブの状況を
        public void gatherActiveMapChip()
        {
            // All three counters are zeroed here because the inner gather only increments them.
            // The portal gather is the one used each frame.
            m_s32Visibles_update = m_s32Visibles_update2 = m_s32Visibles_render = 0;
            gatherActiveInside_portal();
        }

        #region PROP:
        /// <summary>
        /// The list properties return the List fields set in the constructor, while the underscore
        /// properties return the arrays the gather actually fills; only the first
        /// s32Visibles_update2 or s32Visibles_render entries of those arrays are current.
        /// </summary>
        public List<clsMapChip> cMapChip_list_active_update
        {
            get { return m_cMapChip_list_active_update; }
        }

        public clsMapChip[] _cMapChip_list_active_update
        {
            get { return _m_cMapChip_list_active_update; }
        }

        public List<clsMapChip> cMapChip_list_active_render
        {
            get { return m_cMapChip_list_active_render; }
        }
        
        public clsMapChip[] _cMapChip_list_active_render
        {
            get { return _m_cMapChip_list_active_render; }
        }
        #endregion
    }
}
