/*
 * A rising, fading text particle (a score label, judging by its one type) built from a data holder
 * and a driver. wakeup on the driver must run first, because it caches the system, graphics-device
 * and sequence-manager singletons that update and render use. Each update call lifts the text and
 * lowers its alpha by one until alpha reaches zero. render projects the 3D position to screen
 * space and draws the string, mirrored horizontally when the sequence manager's mirror mode is on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


using cyviLix;

namespace aVoxelAct {
    /// <summary>
    /// Holds the position, color and text of one particle; the driver changes these fields
    /// directly.
    /// </summary>
    public class clsParticleDetail_polygon {
        public Vector3 m_sPos;
        public Color m_sColor;
        public string m_rcStr;
        public clsParticleDetail_polygon() {
        }
        public void wakeup(ref Vector3 rsPos, ref Color rsColor, string rcStr) {
            m_sPos = rsPos;
            m_sColor = rsColor;
            m_rcStr = rcStr;
        }
        /// <summary>
        /// Color.A is a byte, so it stops at zero rather than going negative; zero alpha counts as
        /// dead.
        /// </summary>
        public bool isDead() {
            return m_sColor.A <= 0;
        }
    }

    public class clsParticleCore_polygon {
        protected GraphicsDevice m_rcGraphicsDevice;
        protected clskSys m_rcSys;
        protected clsSeqMgr m_rcSeqMgr;
        public clsParticleCore_polygon() {
        }
        public enum enmType {
            TP___2D_SCORE = 0,
            TP___MAX
        }

        enmType m_eType;
        /// <summary>
        /// Re-fetches the singletons on every call and marks the particle awake before the type
        /// switch, so even a rejected type leaves bWake true.
        /// </summary>
        public void wakeup(enmType eType , ref Vector3 rsPos, ref Color rsColor, string rcStr) {
            m_rcSys = clskSys.RS();
            m_rcGraphicsDevice = m_rcSys.cGraphicsDevice;
            m_rcSeqMgr = clsSeqMgr.RS();
            m_bWake = true;

            m_eType = eType;
            switch (m_eType) {
            case enmType.TP___2D_SCORE:
                m_cParticleDetail_polygon.wakeup(ref rsPos, ref rsColor, rcStr);
                break;
            default:
                // Any value other than TP___2D_SCORE, including TP___MAX, fails here and leaves
                // the detail data as it was.
                clskMisc.SUPER_ASSERT(false, 1346589490u, "particle core2 type error");
                break;
            }
            return;
        }

        bool m_bWake = false;
        public bool bWake { get { return m_bWake; }  set { m_bWake = value; } }
        clsParticleDetail_polygon m_cParticleDetail_polygon = new clsParticleDetail_polygon();
        /// <summary>
        /// Example with alpha 255: each call lowers alpha by one, so 255 calls bring it to zero
        /// while bWake stays true. The 256th call sees zero, skips the block and leaves bWake
        /// false.
        /// </summary>
        public void update() {
            m_bWake = false; /* clear */
            float f32ElapsedSec = m_rcSys.f32Elapsed1_update;
            // The text drifts upward in proportion to the per-update elapsed value, whether or not
            // it is still visible.
            m_cParticleDetail_polygon.m_sPos.Y += 0.1f * f32ElapsedSec;
            if (0 < m_cParticleDetail_polygon.m_sColor.A) {
                m_cParticleDetail_polygon.m_sColor.A -= 1;
                m_bWake = true; /* not clear */
            }
        }
        public void render() {
            Vector2 sPos_screen; sPos_screen = Vector2.Zero;
            clskMisc.get3d2Screen2d(ref m_cParticleDetail_polygon.m_sPos, ref sPos_screen);
            clskMisc.GPC(m_cParticleDetail_polygon.m_sColor);
            if (!m_rcSeqMgr.bMirrorMode) {
                clskMisc.GP2((int)sPos_screen.X + 36, (int)sPos_screen.Y, m_cParticleDetail_polygon.m_rcStr);
            }else {
                // Mirror mode negates the projected X and shifts it by screen width minus 100,
                // instead of the normal +36 offset.
                clskMisc.GP2(-(int)sPos_screen.X +clskSys.s32Width - 100, (int)sPos_screen.Y, m_cParticleDetail_polygon.m_rcStr);
            }
        }
    }
}
