/*
 * Steers a single camera from the player's position and the gamepad. Each frame, the active mode
 * writes destination vectors for the camera position and look target, then hands over to the base
 * camera update. Setting eMode runs that mode's init, which sets f32IpoSpeed, snaps the current
 * vectors and picks the default Z, m_f32DefZ; setGameMode chooses among the three play modes from
 * clsSeqMgr flags. The play modes shift both vectors with the right stick and move Z with two
 * trigger-driven amounts kept between 0 and 1. m_rcPlayer is assigned only by the game inits, so
 * one of them must run before world-editor or zoom-up use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using cyviLix;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace aVoxelAct
{
    public class clsCamera : clskCamera
    {
       #region operator

        /// <summary>
        /// Storing the singleton here lets RS find the camera; the peripheral object must already
        /// exist, because its RS is read now.
        /// </summary>
        public clsCamera() : base( 0.09f, 5000.0f)
        {
            tSingletonInstance2 = this;                                //singleton instance.
            m_rcPeripheral = clskPeripheral.RS();
        }

        /// <summary>
        /// Snaps the current position and target X and Y onto the player so the camera starts
        /// there, and takes the default Z from m_osPosDiff, which is 153. The trigger zoom and the
        /// other-target flag are reset and entity freezing is lifted, so re-entering play always
        /// unfreezes the world. clsPlayer must already exist for clsPlayer.RS to work.
        /// </summary>
        void initGame()
        {
            f32IpoSpeed = 0.35f;

            m_rcPlayer = clsPlayer.RS();
            
            m_sPositionVec.X = m_sTargetVec.X = m_rcPlayer.sPos.X;
            m_sPositionVec.Y = m_sTargetVec.Y = m_rcPlayer.sPos.Y;

            m_f32DefZ = m_osPosDiff.Z;

            m_bOtherTarget = false;
            m_f32L2 = m_f32R2 = 0;

            clsEntityMgr.RS().bAllFreeze = false;
        }

        /// <summary>
        /// Same as initGame, except the default Z comes from the classic offset, 250.
        /// </summary>
        void initGame_classic()
        {
            f32IpoSpeed = 0.35f;

            m_rcPlayer = clsPlayer.RS();
            
            m_sPositionVec.X = m_sTargetVec.X = m_rcPlayer.sPos.X;
            m_sPositionVec.Y = m_sTargetVec.Y = m_rcPlayer.sPos.Y;

            m_f32DefZ = m_osPosDiff_classic.Z;

            m_bOtherTarget = false;
            m_f32L2 = m_f32R2 = 0;

            clsEntityMgr.RS().bAllFreeze = false;
        }

        /// <summary>
        /// Same as initGame, except the default Z comes from the TPS offset, 20.
        /// </summary>
        void initGame_tps()
        {
            f32IpoSpeed = 0.35f;

            m_rcPlayer = clsPlayer.RS();
            
            m_sPositionVec.X = m_sTargetVec.X = m_rcPlayer.sPos.X;
            m_sPositionVec.Y = m_sTargetVec.Y = m_rcPlayer.sPos.Y;

            m_f32DefZ = m_osPosDiff_TPS.Z;

            m_bOtherTarget = false;
            m_f32L2 = m_f32R2 = 0;

            clsEntityMgr.RS().bAllFreeze = false;
        }

        /// <summary>
        /// The look target sits 150 units per full stick deflection away from the followed point,
        /// with stick Y inverted, while the position moves 300 units the other way before the fixed
        /// offset is added. For a player at 0,0 with the stick full right, target X = 0 + 150 = 150
        /// and position X = 0 - 300 - 90 = -390. With the stick full up, target Y = 10 - 150 = -140
        /// and position Y = 10 + 300 + 60 = 370.
        /// </summary>
        void updateGame()
        {
            float _f32TargetX, _f32TargetY;
            if (false == m_bOtherTarget)
            {
                _f32TargetX = m_rcPlayer.sPos.X + m_osPlayerDiff.X;
                _f32TargetY = m_rcPlayer.sPos.Y + m_osPlayerDiff.Y;
            }
            else  //for loading scene
            {
                _f32TargetX = m_sOtherTargetPos.X;
                _f32TargetY = m_sOtherTargetPos.Y;
            }

            m_sTargetVec_dest.X = _f32TargetX + m_rcPeripheral.cPadM.sR1.X * 150;
            m_sTargetVec_dest.Y = _f32TargetY + m_rcPeripheral.cPadM.sR1.Y * -150;


            m_sPositionVec_dest.X = _f32TargetX - m_rcPeripheral.cPadM.sR1.X * 300 +  m_osPosDiff.X;
            m_sPositionVec_dest.Y = _f32TargetY - m_rcPeripheral.cPadM.sR1.Y * -300 +  m_osPosDiff.Y;

            //adjust L2
            m_f32L2 += m_rcPeripheral.cPadM.f32L2 * 0.035f;
            m_f32L2 -= m_rcPeripheral.cPadM.f32R2 * 0.035f;
            m_f32R2 -= m_rcPeripheral.cPadM.f32L2 * 0.035f;
            m_f32R2 += m_rcPeripheral.cPadM.f32R2 * 0.035f;


            // Each trigger pushes its own amount up and the other one down by 0.035 per frame at
            // full press, so going from 0 to 1 takes about 29 frames; both amounts are then
            // bounded to 0..1.
            clskMisc.limit<float>(ref m_f32L2, 0, 1);
            clskMisc.limit<float>(ref m_f32R2, 0, 1);
            
            // Holding LT and RT together, as judged by beta, drops both amounts back to 0, which
            // returns Z to its default.
            if (m_rcPeripheral.cPadM.beta(clskPad.P_L2) &&
                m_rcPeripheral.cPadM.beta(clskPad.P_R2))
            {
                m_f32L2 = m_f32R2 = 0;
            }

            // Z = default - 125 × L2 + 300 × R2; with the default 153, full L2 gives 28 and full
            // R2 gives 453.
            m_sPositionVec_dest.Z = m_f32DefZ + m_f32L2 * -125 - m_f32R2 * -300;
        }

        /// <summary>
        /// Follows the player's own position with no player offset and uses the classic offset;
        /// stick and trigger handling match updateGame.
        /// </summary>
        void updateGame_classic()
        {
            float _f32TargetX, _f32TargetY;
            if (false == m_bOtherTarget)
            {
                _f32TargetX = m_rcPlayer.sPos.X;
                _f32TargetY = m_rcPlayer.sPos.Y;
            }
            else  //for loading scene
            {
                _f32TargetX = m_sOtherTargetPos.X;
                _f32TargetY = m_sOtherTargetPos.Y;
            }

            m_sTargetVec_dest.X = _f32TargetX + m_rcPeripheral.cPadM.sR1.X * 150;
            m_sTargetVec_dest.Y = _f32TargetY + m_rcPeripheral.cPadM.sR1.Y * -150;


            m_sPositionVec_dest.X = _f32TargetX - m_rcPeripheral.cPadM.sR1.X * 300 +  m_osPosDiff_classic.X;
            m_sPositionVec_dest.Y = _f32TargetY - m_rcPeripheral.cPadM.sR1.Y * -300 +  m_osPosDiff_classic.Y;

            //adjust L2
            m_f32L2 += m_rcPeripheral.cPadM.f32L2 * 0.035f;
            m_f32L2 -= m_rcPeripheral.cPadM.f32R2 * 0.035f;
            m_f32R2 -= m_rcPeripheral.cPadM.f32L2 * 0.035f;
            m_f32R2 += m_rcPeripheral.cPadM.f32R2 * 0.035f;


            clskMisc.limit<float>(ref m_f32L2, 0, 1);
            clskMisc.limit<float>(ref m_f32R2, 0, 1);
            
            if (m_rcPeripheral.cPadM.beta(clskPad.P_L2) &&
                m_rcPeripheral.cPadM.beta(clskPad.P_R2))
            {
                m_f32L2 = m_f32R2 = 0;
            }

            m_sPositionVec_dest.Z = m_f32DefZ + m_f32L2 * -125 - m_f32R2 * -300;
        }

        /// <summary>
        /// Uses a much smaller stick reach, 10 for the target and 20 for the position, so the close
        /// TPS camera only nudges.
        /// </summary>
        void updateGame_tps()
        {
            float _f32TargetX, _f32TargetY;
            if (false == m_bOtherTarget)
            {
                _f32TargetX = m_rcPlayer.sPos.X + m_osPlayerDiff.X;
                _f32TargetY = m_rcPlayer.sPos.Y + m_osPlayerDiff.Y;
            }
            else  //for loading scene
            {
                _f32TargetX = m_sOtherTargetPos.X;
                _f32TargetY = m_sOtherTargetPos.Y;
            }

            m_sTargetVec_dest.X = _f32TargetX + m_rcPeripheral.cPadM.sR1.X * 10;
            m_sTargetVec_dest.Y = _f32TargetY + m_rcPeripheral.cPadM.sR1.Y * -10;


            m_sPositionVec_dest.X = _f32TargetX - m_rcPeripheral.cPadM.sR1.X * 20 +  m_osPosDiff_TPS.X;
            m_sPositionVec_dest.Y = _f32TargetY - m_rcPeripheral.cPadM.sR1.Y * -20 +  m_osPosDiff_TPS.Y;

            //adjust L2
            m_f32L2 += m_rcPeripheral.cPadM.f32L2 * 0.035f;
            m_f32L2 -= m_rcPeripheral.cPadM.f32R2 * 0.035f;
            m_f32R2 -= m_rcPeripheral.cPadM.f32L2 * 0.035f;
            m_f32R2 += m_rcPeripheral.cPadM.f32R2 * 0.035f;


            clskMisc.limit<float>(ref m_f32L2, 0, 1);
            clskMisc.limit<float>(ref m_f32R2, 0, 1);
            
            if (m_rcPeripheral.cPadM.beta(clskPad.P_L2) &&
                m_rcPeripheral.cPadM.beta(clskPad.P_R2))
            {
                m_f32L2 = m_f32R2 = 0;
            }

            // With the default Z of 20, full L2 gives -30 and full R2 gives 50.
            m_sPositionVec_dest.Z = m_f32DefZ + m_f32L2 * -50 - m_f32R2 * -30;
        }

        /// <summary>
        /// Ignores the stick, the triggers and the other target: the target is the player itself,
        /// and the position sits 10 back and 40 up at a fixed Z of 70. No init runs when this mode
        /// is set, so the previous interpolation speed stays.
        /// </summary>
        void updateGameZoomUp()
        {
            m_sTargetVec_dest.X = m_rcPlayer.sPos.X + 0;
            m_sTargetVec_dest.Y = m_rcPlayer.sPos.Y + 0;


            m_sPositionVec_dest.X = m_rcPlayer.sPos.X -10;
            m_sPositionVec_dest.Y = m_rcPlayer.sPos.Y +40;
            m_sPositionVec_dest.Z = 70;
        }        

        /// <summary>
        /// World-editor update reuses updateGame, here with a default Z of 500 and interpolation
        /// speed 1; the zoom amounts and the other-target flag keep whatever values they had. This
        /// init relies on m_rcPlayer from an earlier game init.
        /// </summary>
        void initWorldEditor()
        {
            f32IpoSpeed = 1;
            
            m_sPositionVec.X = m_sTargetVec.X = m_rcPlayer.sPos.X;
            m_sPositionVec.Y = m_sTargetVec.Y = m_rcPlayer.sPos.Y;

            m_f32DefZ = 500;
        }

        /// <summary>
        /// Puts the camera at 0,0,35 looking at the origin and clears rotation and offset; both the
        /// current and destination vectors are set, so the camera does not interpolate from its old
        /// place.
        /// </summary>
        void initBlockEditor()
        {
            f32IpoSpeed = 0.5f;
            
            m_sPositionVec_dest.X 
                = m_sPositionVec.X = 0;
            m_sPositionVec_dest.Y 
                = m_sPositionVec.Y = 0;
            m_sPositionVec_dest.Z 
                = m_sPositionVec.Z 
                = m_f32DefZ        = 35;

            m_sTargetVec.X 
                = m_sTargetVec_dest.X = 0;
            m_sTargetVec.Y 
                = m_sTargetVec_dest.Y = 0;
            m_sTargetVec.Z 
                = m_sTargetVec_dest.Z = 0;

            m_sRotateRad = Vector3.Zero;
            m_sOffsetPos = Vector3.Zero;
        }

        /// <summary>
        /// Puts the camera at 0,0,50 looking at the origin; because the easy-menu update only runs
        /// the base update, the camera stays there.
        /// </summary>
        void initEasyMenu()
        {
            f32IpoSpeed = 1f;
            
            m_sPositionVec_dest.X 
                = m_sPositionVec.X = 0;
            m_sPositionVec_dest.Y 
                = m_sPositionVec.Y = 0;
            m_sPositionVec_dest.Z 
                = m_sPositionVec.Z 
                = m_f32DefZ        = 50;

            m_sTargetVec.X 
                = m_sTargetVec_dest.X = 0;
            m_sTargetVec.Y 
                = m_sTargetVec_dest.Y = 0;
            m_sTargetVec.Z 
                = m_sTargetVec_dest.Z = 0;
        }

        /// <summary>
        /// TPS wins over the classic option, and with neither flag set the standard game mode is
        /// used; assigning eMode runs the matching init.
        /// </summary>
        public void setGameMode()
        {
            if (clsSeqMgr.RS().bTpsMode)
            {
                eMode = enmMode.CM___GAME_TPS;
            }
            else if(clsSeqMgr.RS().bOptionCameraMode)
            {
                eMode = enmMode.CM___GAME_CLASSIC;
            }            
            else
            {
                eMode = enmMode.CM___GAME;
            }
        }

        public override void update()
        {
            // Each mode writes its destination before base.update, so the base sees this frame's
            // values; CM___NONE runs neither, not even base.update.
            switch(m_eMode){
            case enmMode.CM___GAME:
                updateGame();
                base.update();
                break;

            case enmMode.CM___GAME_CLASSIC:
                updateGame_classic();
                base.update();
                break;

            case enmMode.CM___GAME_TPS:
                updateGame_tps();
                base.update();
                break;

            case enmMode.CM___GAME_ZOOM_UP:
                updateGameZoomUp();
                base.update();
                break;

            case enmMode.CM___WORLD_EDITOR:
                updateGame();
                base.update();
                break;

            case enmMode.CM___EASY_MENU:
                base.update();
                break;

            default:
                break;
            }
        }
       #endregion

       #region property
        static clsCamera tSingletonInstance2;
        /// <summary>
        /// Returns the camera constructed last; the assert fires if none exists.
        /// </summary>
        public static clsCamera RS() 
        {
            clskMisc.SUPER_ASSERT(null != tSingletonInstance2, 1409360709u, "... not exsit Singleton");
            return tSingletonInstance2;
        }
        

        public enum enmMode
        {
            CM___NONE  =0,
            CM___GAME =1,
            CM___GAME_CLASSIC,
            CM___GAME_TPS,
            CM___GAME_ZOOM_UP,
            CM___WORLD_EDITOR,
            CM___EASY_MENU,
        }

        /// <summary>
        /// Every assignment reruns the init, even for the current mode, which snaps the camera to
        /// the player again; zoom-up and none have no init.
        /// </summary>
        public enmMode eMode 
        {
            get {return m_eMode;}
            set {       m_eMode = value;
                        switch(m_eMode){
                        case enmMode.CM___GAME:
                            initGame();
                            break;
                        
                        case enmMode.CM___GAME_CLASSIC:
                            initGame_classic();
                            break;

                        case enmMode.CM___GAME_TPS:
                            initGame_tps();
                            break;

                        case enmMode.CM___WORLD_EDITOR:
                            initWorldEditor();
                            break;

                        case enmMode.CM___EASY_MENU:
                            initEasyMenu();
                            break;

                        default:
                                break;
                        }
            }
        }

        /// <summary>
        /// When true, the three play modes aim at sOtherTargetPos instead of the player.
        /// </summary>
        public bool bOtherTarget 
        {   get {return m_bOtherTarget;}
            set {       m_bOtherTarget = value;}}

        public Vector3 sOtherTargetPos
        {   get {return m_sOtherTargetPos;}
            set {       m_sOtherTargetPos = value;}
        }


        /// <summary>
        /// Held as given; initBlockEditor resets this and sOffsetPos to zero.
        /// </summary>
        public Vector3 sRotateRad
        {   get {return m_sRotateRad;}
            set {       m_sRotateRad = value;}
        }

        public Vector3 sOffsetPos
        {   get {return m_sOffsetPos;}
            set {       m_sOffsetPos = value;}
        }
        #endregion
        Vector3 m_sOtherTargetPos;
        bool    m_bOtherTarget;
        
        cyviLix.clskPeripheral m_rcPeripheral;    //先行
        clsPlayer m_rcPlayer;
        /// <summary>
        /// Trigger zoom amounts, each bounded to 0..1; L2 lowers the camera Z and R2 raises it.
        /// </summary>
        float m_f32L2, m_f32R2;

        enmMode m_eMode;

        /// <summary>
        /// Fixed camera offsets from the followed point; their Z is the default Z of each play
        /// mode.
        /// </summary>
        private readonly Vector3 m_osPosDiff 
            = new Vector3(-90, 60, 153);

         private readonly Vector3 m_osPosDiff_classic 
         = new Vector3(0, 60, 250);

         private readonly Vector3 m_osPosDiff_TPS 
         = new Vector3(-80, 10, 20);

        /// <summary>
        /// Added to the player's position to give the followed point in the standard and TPS modes.
        /// </summary>
        private readonly Vector3 m_osPlayerDiff 
            = new Vector3(0, 10, 0);



        
        Vector3 m_sRotateRad;
        Vector3 m_sOffsetPos;
    }

}
