/*
 * Defines an abstract base for moving game objects. It holds position, velocity, acceleration and
 * orientation, keeps state and skill flags as bits in two uint masks, and offers clamp tests
 * against the world rectangle. The constructor copies that rectangle from the clsWorld singleton,
 * so the world must be built first. Each update saves the previous position and state before it
 * moves the entity. calcDir or calcDir_linear then work out the facing from that saved position or
 * from the velocity, so they belong after the base update in the same frame. Subclasses give the
 * type, radii and drawing by overriding the virtual members.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using cyviLix;

namespace aVoxelAct
{
//動的。
public abstract class clsEntity : clskLikeTask
{
    /// <summary>
    /// Enemy kinds sit between TP___ENEMY_START and TP___ENEMY_MAX. The values come out as NONE 0,
    /// PLAYER 1, ENEMY_START and ENEMY00 2, ENEMY_MAX 3, MAX 4, so ENEMY_NUM is 3 - 2 = 1.
    /// </summary>
    public enum enmType
    {
        TP___NONE = 0,
        TP___PLAYER = TP___NONE + 1,
        TP___ENEMY_START = TP___PLAYER + 1,
        TP___ENEMY00 = TP___ENEMY_START,
        TP___ENEMY_MAX,
        TP___MAX = TP___ENEMY_MAX + 1,
        TP___ENEMY_NUM = TP___ENEMY_MAX - TP___ENEMY_START,
    };

    /// <summary>
    /// Each flag after NONE is a single bit, double the one before: GROUND is 2, MELEE 4, and so on
    /// up to GET_FIN at 0x800000. Value 1 is never used, so a test for GROUND never matches bit 0.
    /// </summary>
    public const uint ST___NONE              =                    0;
    public const uint ST___GROUND            =                    2;  //地上.
    public const uint ST___MELEE             = ST___GROUND            *2;  //攻撃中.
    public const uint ST___MELEE_COLLI       = ST___MELEE             *2;  //当り判定確認.
    public const uint ST___JITANDA           = ST___MELEE_COLLI       *2;  //地踏だん太ダッシュ.
    public const uint ST___JITANDA_COLLI     = ST___JITANDA           *2;  //地踏だん太の当り判定確認.
    public const uint ST___GRIP              = ST___JITANDA_COLLI     *2;  //壁に張り付いてる.
    public const uint ST___GRIP_HANG         = ST___GRIP              *2;  //崖に掴まってる.
    public const uint ST___RIGHT_DIR         = ST___GRIP_HANG         *2;  //右を向いている.
    public const uint ST___KABE              = ST___RIGHT_DIR         *2;  //壁に激突（反射処理に対応）.
    public const uint ST___HOLD              = ST___KABE              *2;  //なにか投げる.
    public const uint ST___HOLD_COLLI        = ST___HOLD              *2;  //掴んでるのが出現.
    public const uint ST___HOLD_GET          = ST___HOLD_COLLI        *2;  //投げ対象を掴む.
    public const uint ST___HOLDING           = ST___HOLD_GET          *2;  //掴んでる状態.
    public const uint ST___PUT               = ST___HOLDING           *2;  //置く.
    public const uint ST___DAMAGE            = ST___PUT               *2;  //被ダメ.
    public const uint ST___WATER             = ST___DAMAGE            *2;  //水中にいる.
    public const uint ST___GET               = ST___WATER             *2;  //アイテムを拾う.
    public const uint ST___2JUMP             = ST___GET               *2;  //二段ジャンプ中.
    public const uint ST___1ST               = ST___2JUMP             *2;  //初段ジャンプ前から.
    public const uint ST___B_DASH            = ST___1ST               *2 ;  //超速ダッシュ.
    public const uint ST___JET_PACK          = ST___B_DASH            *2; //ジェットパック装備中
    public const uint ST___FREEZE            = ST___JET_PACK          *2; //凍ってるからなんも出来ねぇ
    public const uint ST___GET_FIN           = ST___FREEZE            *2; //完全にゲトった
    public const uint ST___INVINCIBLE_DEBUG  = 0x40000000u; //デバッグ用で完全に無敵
    /// <summary>
    /// 0x40000000 * 2 is 0x80000000, the top bit of a uint, so no flag can be doubled from this one
    /// without overflow.
    /// </summary>
    public const uint ST___FREEZE_DEBUG      = ST___INVINCIBLE_DEBUG  *2;
    
    /// <summary>
    /// Skill bits run from MELEE 2 to HOLD 128, which makes seven skills as KL___MAX_NUM says.
    /// KL___MAX is 256, just past the last one.
    /// </summary>
    public const uint KL___NONE   =            0u;
    public const uint KL___MELEE  =            2u;
    public const uint KL___HEART  = KL___MELEE * 2;
    public const uint KL___JITANDA = KL___HEART * 2;
    public const uint KL___B_DASH  = KL___JITANDA * 2;
    public const uint KL___KABE  = KL___B_DASH * 2;
    public const uint KL___2JUMP  = KL___KABE * 2;
    public const uint KL___HOLD  = KL___2JUMP * 2;
    public const uint KL___MAX = KL___HOLD * 2;
    public const uint KL___MAX_NUM = 7u;


    //----------------------------------------
    protected Microsoft.Xna.Framework.Matrix m_sTrsMtx; //trsマトリクス

    //Render用.
    protected Vector2 m_cTextureCenter = new Vector2();
    protected Texture2D m_cTexture;
    protected VertexBuffer m_cVertexBuffer;

    protected float  m_f32OrientationRad;  //-Pi ～ Pi.
    protected float  m_f32OrientationRad_l;  //Linear用
    protected float  m_f32Rad_y;  //Jump向き用.
    protected Rectangle m_sWorldRect;  //ワールド矩形.

    protected Vector3 m_sPos        = new Vector3(0f, 0f, 0f);    //無重力宇宙を想定
    protected Vector3 m_sPos_old    = new Vector3(0f, 0f, 0f);    //無重力宇宙を想定
    protected Vector3 m_sVel        = new Vector3(0f, 0f, 0f);   //Velocity.
    protected Vector3 m_sAcc        = new Vector3(0f, 0f, 0f);   //...慣性、重力.

    protected float m_f32Scale = 1f;

    protected float m_f32Elapsed1_update;
    protected float m_f32ElapsedSec_update;

    /// <summary>
    /// Holds the ST___ bits that are set at the same time, so several states can hold at once.
    /// </summary>
    protected uint m_eState = ST___NONE;    //待機
    /// <summary>
    /// A copy of m_eState taken during the last base update(), used to tell which bits changed
    /// since then.
    /// </summary>
    protected uint m_eState_old = ST___NONE;    //前

    protected uint m_eSkill = KL___NONE;   //持ってる技.

    public clsEntity()
    {
        // Rectangle is a struct, so this keeps a copy. Later changes to the world rectangle are
        // not seen by entities made before them. clsWorld.RS asserts if no world exists yet.
        m_sWorldRect = clsWorld.RS().sWorldRect;
    }


    public virtual void loadContent(string cNameI)
    {
        m_cTexture = clsGame1.RS().Content.Load<Texture2D>(cNameI);

        // The centre is half the size in whole pixels by right shift. A 64x48 texture gives
        // (32,24); an odd width of 65 gives 32.
        m_cTextureCenter = new Vector2(
            m_cTexture.Width  >> 1,
            m_cTexture.Height >> 1);

        return;
    }

    
    /// <summary>
    /// Works only on a texture already set, for example through cTexture2D; with m_cTexture still
    /// null the Width access throws.
    /// </summary>
    public virtual void loadContent()
    {
        m_cTextureCenter = new Vector2(
            m_cTexture.Width  >> 1,
            m_cTexture.Height >> 1);

        return;
    }



    public virtual void restart(bool bAllClear)
    {
        {
            // Acceleration, scale and skills are left as they are; only state, motion and facing
            // go back to zero.
            m_eState = m_eState_old = ST___NONE;
            m_sPos_old = m_sPos
                = m_sVel = Vector3.Zero; 
            m_f32OrientationRad = m_f32OrientationRad_l
                = 0.0f;
        }
        
        return;
    }

    public virtual void update()
    {
        // The position is saved before it moves, so calcDir can measure this frame's step.
        m_sPos_old = m_sPos;

        // Velocity and position change by whole steps on each call, not scaled by elapsed time.
        // Example: with acceleration (0,-0.5,0) and velocity (2,0,0), velocity becomes (2,-0.5,0)
        // and the position moves by that.
        m_sVel += m_sAcc;
        m_sPos += m_sVel;
        
        // State bits set after this point in the frame show up as differences from m_eState_old
        // until the next update.
        m_eState_old = m_eState;

        // Frame timing is copied here for subclasses. calcDir_linear reads m_f32Elapsed1_update,
        // so it needs this call to run first.
        m_f32Elapsed1_update    = m_rcSys.f32Elapsed1_update;
        m_f32ElapsedSec_update  = m_rcSys.f32ElapsedSec_update;

        return;
    }

    public virtual void render()
    {
        clskMisc.SUPER_ASSERT((true) , 0x212311, "... not used");
        return;
    }

    public virtual void render_RT()
    {
        // Passes false to the same assertion that RS passes a true condition to when all is well,
        // so calling this base version trips it.
        clskMisc.SUPER_ASSERT((false) , 0x212312 , "... not used");
        return;
    }

    protected bool checkColliWorldWall()
    {
        // Only tests whether the centre point is outside the rectangle and moves nothing. Width
        // and Height are used as the far edges, so the rectangle is treated as starting at the
        // origin.
        return (m_sPos.X < m_sWorldRect.X          ||
            m_sPos.Y < m_sWorldRect.Y          ||
            m_sWorldRect.Width  < m_sPos.X  || 
            m_sWorldRect.Height < m_sPos.Y );
    }
    
    protected bool checkColliWorldWallX()
    {
        // The || stops early: if the left clamp fires, the right side is not checked in that call.
        return (checkColliWorldWallX0() || checkColliWorldWallX1());
    }
    protected bool checkColliWorldWallX0()
    {
        if (m_sPos.X - fRadius_W < m_sWorldRect.X)
        {
            // Clamps so the left edge touches 0, not m_sWorldRect.X. Example: radius 16 and X 10
            // gives 10-16 = -6 < 0, so X becomes 16.
            m_sPos.X = fRadius_W;
            return true;
        }
        return false;
    }
    protected bool checkColliWorldWallX1()
    {
        if (m_sWorldRect.Width < m_sPos.X + fRadius_W)
        {
            // Example: width 800, radius 16, X 790 gives 806 > 800, so X becomes 784. With the
            // base radius of 0 this is a plain point test.
            m_sPos.X = m_sWorldRect.Width - fRadius_W;
            return true;
        }
        return false;
    }

    protected bool checkColliWorldWallY()
    {
        return (checkColliWorldWallY0() || checkColliWorldWallY1());
    }
    protected bool checkColliWorldWallY0()
    {
        if (m_sPos.Y - fRadius_H < m_sWorldRect.Y)
        {
            // Same as the X case on the vertical axis, clamping to fRadius_H above 0.
            m_sPos.Y = fRadius_H;
            return true;
        }
        return false;
    }
    protected bool checkColliWorldWallY1()
    {
        if (m_sWorldRect.Height < m_sPos.Y + fRadius_H)
        {
            m_sPos.Y = m_sWorldRect.Height - fRadius_H;
            return true;
        }
        return false;
    }

    //キッチリ向き.
    protected void calcDir()
    {
        Vector3 sPos_dist = m_sPos - m_sPos_old;
        Vector2 sPos_dist2 = new Vector2(sPos_dist.X, sPos_dist.Y);
        // The squared length must go over 0.01, meaning a step longer than 0.1 units. Smaller
        // moves keep the last facing, so resting entities don't jitter.
        if (0.010000001f < sPos_dist2.LengthSquared())
        {
            m_f32OrientationRad = clskMath.Vec2Rad(ref sPos_dist2);
        }
    }
    //なめらか向き
    protected void calcDir_linear()
    {
        const float LINE_RATIO = 0.2f;

        // Uses velocity rather than the step taken, so a blocked entity still turns toward where
        // it is pushing.
        Vector2 sPos_dist = new Vector2(m_sVel.X, m_sVel.Y);
        if (0.010000001f < sPos_dist.LengthSquared())
        {
            m_f32OrientationRad_l = clskMath.Vec2Rad(ref sPos_dist);
        }
        // Each call blends the current facing toward the target with weight m_f32Elapsed1_update *
        // 0.2. With an elapsed value of 1, the weight is 0.2 per frame.
        m_f32OrientationRad = clskMath.LinearIpoEulerRad(m_f32OrientationRad, m_f32OrientationRad_l, m_f32Elapsed1_update * LINE_RATIO);
    }


    public void setState(uint u32State)
    {
        // The argument is a mask from the ST___ constants; the bits in it are set and the rest
        // kept.
        clskMisc.setBit(ref m_eState, u32State);
    }

    public void resetState(uint u32State)
    {
        clskMisc.resetBit(ref m_eState, u32State);
    }

    public void xorState(uint u32State)
    {
        clskMisc.xorBit(ref m_eState, u32State);
    }
    public bool checkState(uint u32State)
    {
        return clskMisc.checkBit_b(m_eState, u32State);
    }

    public bool checkStates(uint u32State)
    {
        return clskMisc.checkBits_b(m_eState, u32State);
    }

    public uint getState()
    {
        return m_eState;
    }

    /// <summary>
    /// Reads the snapshot taken in the last update(), not the live state.
    /// </summary>
    public bool checkState_old(uint u32State)
    {
        return clskMisc.checkBit_b(m_eState_old, u32State);
    }

    public uint getState_old()
    {
        return m_eState_old;
    }

    //-------------------------------
    public void setSkill(uint u32Skill)
    {
        // Skill masks use the KL___ constants, not ST___, even though both start at bit value 2.
        clskMisc.setBit(ref m_eSkill, u32Skill);
    }

    public void resetSkill(uint u32Skill)
    {
        clskMisc.resetBit(ref m_eSkill, u32Skill);
    }
    public bool checkSkill(uint u32Skill)
    {
        return clskMisc.checkBit_b(m_eSkill, u32Skill);
    }
    public uint getSkill()
    {
        return m_eSkill;
    }

    public void xorSkill(uint u32Skill)
    {
        clskMisc.xorBit(ref m_eSkill, u32Skill);
    }

    public Texture2D cTexture2D { get => m_cTexture;
        // Setting the texture also updates the centre, in the same way as loadContent; a null
        // value throws here.
        set {
            m_cTexture = value;
            m_cTextureCenter.X = m_cTexture.Width  >> 1;
            m_cTextureCenter.Y = m_cTexture.Height >> 1;
        }
    }
    public Vector3 sPos { get => m_sPos; set => m_sPos = value; }
    public Vector3 sPos_old { get => m_sPos_old; set => m_sPos_old = value; }
    public Vector3 sVel { get => m_sVel; protected set => m_sVel = value; }
    public Vector3 sAcc { get => m_sAcc; protected set => m_sAcc = value; }
    public float f32OrientationRad { get => m_f32OrientationRad; protected set => m_f32OrientationRad = value; }
    public float f32Scale { get => m_f32Scale; protected set => m_f32Scale = value; }
    /// <summary>
    /// The base reports TP___NONE and zero radii. Subclasses override these, or the wall clamps
    /// treat the entity as a point.
    /// </summary>
    public virtual enmType eType { get { return enmType.TP___NONE; } }
    public virtual float fRadius_W { get { return 0f; } }
    public virtual float fRadius_H { get { return 0f; } }
    public virtual float fRadius_W_h { get { return 0f; } }
    public virtual float fRadius_H_h { get { return 0f; } }
    public float f32Rad_y { get => m_f32Rad_y; }


}

}
