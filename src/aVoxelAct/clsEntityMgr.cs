/*
 * Holds every live entity in one list, with the player created first, and keeps a second list of
 * just the enemies. It runs their per-frame update, draw and restart calls in list order. New and
 * dead entities go through two pending lists: update folds the additions in before updating
 * anything, and takes removals out only after every entity has updated, so the main list never
 * changes while it is being enumerated. The constructor registers the single instance that RS
 * returns, so it must run before anything calls RS, and setting bAllFreeze halts the whole update
 * step.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using cyviLix;

namespace aVoxelAct
{
    public class clsEntityMgr : clskLikeTask
    {
       #region operator-------------------------------------

        /// <summary>
        /// The singleton is set before anything else, so RS already works while the player is being
        /// built. The player is the first entry of the object list and never enters the enemy list.
        /// </summary>
        public clsEntityMgr()
        {
            tSingletonInstance = this;                                //singleton instance.

            // These initial capacities let the lists hold 1024 live entities, or 32 pending ones,
            // before they must grow.
            m_ObjectList     = new List<clsEntity>(OBJ_LIST_CAPACITY); 
            m_ObjectList_add = new List<clsEntity>(OBJ_ADD_SUB_LIST_CAPACITY); 
            m_ObjectList_sub = new List<clsEntity>(OBJ_ADD_SUB_LIST_CAPACITY); 

            m_EnemyList      = new List<clsEntity>(OBJ_LIST_CAPACITY);

            m_cPlayer        = new  clsPlayer();                      //alloc object
            m_ObjectList.Add(m_cPlayer);

            m_rcGraphicsDevice = clskSys.RS().cGraphicsDevice;

            loadContent();
        }

        /// <summary>
        /// Forwards the flag to every listed entity, the player included; entities still waiting in
        /// the pending add list are not restarted.
        /// </summary>
        public void restart(bool bAllClear)
        {
            foreach(var _clsObj in m_ObjectList)
            {
                _clsObj.restart(bAllClear);
            }
        }

        /// <summary>
        /// Empties all four lists, the player included, so nothing is updated, drawn or restarted
        /// until entities are added again.
        /// </summary>
        public void remove()
        {
            m_ObjectList.Clear();
            m_ObjectList_add.Clear();
            m_ObjectList_sub.Clear();
            m_EnemyList.Clear();
        }

        void loadContent()
        {
        }

        public void update()
        {
            // While frozen, nothing is added, updated or removed, and the chain timer stops too.
            if (m_bAllFreeze)
            {   
                return;
            }

            //add objects############################################
            foreach (var _clsObj in m_ObjectList_add)
            {
                m_ObjectList.Add(_clsObj);
                // Enemy types form the half-open range from ET___ENEMY_MIN up to but not including
                // ET___ENEMY_MAX; such entities go into both lists.
                if (clsEntity.enmType.TP___ENEMY_START <= _clsObj.eType &&
                    _clsObj.eType < clsEntity.enmType.TP___ENEMY_MAX)
                {
                    m_EnemyList.Add(_clsObj);
                }
            }
            m_ObjectList_add.Clear();
            
            // Entities added this frame are already in the list here, so they get their first
            // update in the same frame.
            foreach (var _clsObj in m_ObjectList)
            {
                _clsObj.update();
            }

            //subtract objects
            foreach (var _clsObj in m_ObjectList_sub)
            {
                // Remove drops the first matching entry and does nothing if the entity is absent,
                // so a non-enemy leaves the enemy list unchanged.
                m_ObjectList.Remove(_clsObj);
                m_EnemyList.Remove(_clsObj);
            }
            m_ObjectList_sub.Clear();
            
            // Grows by the update step's elapsed seconds on every unfrozen frame, starting from
            // 10000.
            m_f32ChainSec += m_rcSys.f32ElapsedSec_update;
        }

        public void render()
        {
            foreach(var _clsObj in m_ObjectList)
            {
                _clsObj.render();
            }
        }

        private static readonly DepthStencilState t_cDepthStencilState_RT = new DepthStencilState(){ DepthBufferEnable = false, DepthBufferFunction = CompareFunction.Always };

        public void render_RT()
        {
            //depth情報はいらない
            m_rcGraphicsDevice.DepthStencilState = t_cDepthStencilState_RT;

            foreach(var _clsObj in m_ObjectList)
            {
                _clsObj.render_RT();
            }
            
            // Depth state is restored after the loop so that later drawing gets the default depth
            // test (LessEqual) again.
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }        

       #endregion

       #region property

        public int s32ObjectListCount  { get { return m_ObjectList.Count;       }}

        public Texture2D cTexture_enemy00 { get {return m_cTexture_enemy[0];}}
        
        public bool bAllFreeze        
        {
            get {return m_bAllFreeze;}
            set {       m_bAllFreeze = value;}
        }
        #endregion

        //singleton
        static clsEntityMgr tSingletonInstance;
        /// <summary>
        /// Returns the instance constructed last; the assert fires if none has been built yet.
        /// </summary>
        public static clsEntityMgr RS() 
        {
            clskMisc.SUPER_ASSERT(null != tSingletonInstance, 285287237u, "... not exsit Singleton");
            return tSingletonInstance;
        }

        const int OBJ_LIST_CAPACITY     = 1024;
        const int OBJ_ADD_SUB_LIST_CAPACITY = 32;

        List<clsEntity>        m_ObjectList     ;
        List<clsEntity>        m_ObjectList_add ;
        List<clsEntity>        m_ObjectList_sub ;

        List<clsEntity>        m_EnemyList      ;

        
        clsPlayer m_cPlayer;

        Texture2D[] m_cTexture_enemy        = new Texture2D[1];
        
        float m_f32ChainSec = 10000;

        bool m_bAllFreeze = false;

        enum enmTaskMode : uint
        {   LT___NONE = 0,
            LT___NORMAL,
        }  
    }
}
