/*
 * Runs the title menu. The constructor loads the logo, player and maker block models, clears the
 * play-mode flags, starts a fade and a save-data load, and makes this instance the one RS()
 * returns. Update moves a cursor over the menu entries, toggles the language and camera options,
 * and on confirm switches clsSeqMgr to game, credit or help, or sets the finish flag; the mirror
 * and TPS entries are reachable and drawn only when s32ClearCnt is above zero. Draw first captures
 * the spinning logo from below with renderReflect, then draws that capture as a faint flipped
 * backdrop, followed by the live logo, particles, menu text and a player model beside the selected
 * row, all into the post-effect scene texture, which is processed last. m_rcSys.s32Language picks
 * the Japanese (0) or English (1) entry of every string pair and logo model.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using cyviLix;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace aVoxelAct
{
    /// <summary>
    /// Fields hold references fetched once in the constructor plus per-frame menu state (cursor,
    /// rotation angle, boot flag); RS() reaches only the most recently constructed instance.
    /// </summary>
    public class clsEasyMenu : cyviLix.clskLikeTask_DrawableGameComponent
    {
        #region Singleton
    
        /// <summary>シングルトン</summary>
        private static clsEasyMenu tSingletonInstance;
        
        /// <summary>コンストラクタ</summary>
        public clsEasyMenu()
            : base(0, 0)
        {
            // シングルトンのインスタンスは１つしかできない！
            clsEasyMenu.tSingletonInstance = this;
            
            // フィールド用
            m_rcSys.sBackGroundColor = Color.Black;
            
            // 取得
            m_rcCamera = clsCamera.RS();
            // m_rcSys is inherited; this is the effect whose light and material parameters Draw
            // sets every frame and whose technique both render passes select.
            m_rcEffect = m_rcSys.cEffect;
            m_rcRender3d = clskRender3d.RS();
            m_rcRender2d = clskRender2d.RS();
            // Indices 0 and 1 are the title logo for language 0 and 1, and indices 2 and 3 are the
            // underscore-named companions that Draw reads as m_acBlock[s32Language + 2]. Draw
            // moves the blocks of the first two every frame, and ContentManager hands back its
            // cached asset for a name already loaded, so those moved positions live in the shared
            // loaded model.
            m_acBlock[ 0 ] = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cBlockFolder + "logo_title_j" );
            m_acBlock[ 1 ] = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cBlockFolder + "logo_title_e" );
            m_acBlock[ 2 ] = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cBlockFolder + "logo_title_j_" );
            m_acBlock[ 3 ] = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cBlockFolder + "logo_title_e_" );
            
            // These come from the g_cOpt folder, not g_cBlockFolder; ui_X is drawn only in trial
            // mode and logo_maker1 near the bottom of the screen.
            m_cBlock_uiX = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cOpt + "ui_X" );
            m_cBlock_maker = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cOpt + "logo_maker1" );
            // Draw indexes this pair with m_rcSys.s32TonTon, so that value must stay 0 or 1.
            m_acBlock_player[ 0 ] = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_melee0" );
            m_acBlock_player[ 1 ] = clsGame1.RS().Content.Load<clsBlocks>( clsGame1.g_cOpt + "a_player_walk0" );
            
            // The menu camera mode is set here, but renderReflect still overwrites the camera
            // position twice every frame.
            clsCamera.RS().eMode = clsCamera.enmMode.CM___EASY_MENU;
            m_rcSeqMgr = clsSeqMgr.RS();
            
            // storage
            clsStorage.RS().reinit();
            // reinit runs before reqLoad. Update reads clsStorage.bBoot as the load still running
            // and ignores confirm input until it turns false.
            clsStorage.RS().reqLoad();
            
            // フェードイン開始
            clskFade.t_add( clskFade.enmMode.MD___OUT, 1f, Color.Black, true );
            
            // Both flags are cleared every time the menu is built. Only the mirror or TPS entry in
            // Update turns one back on, so START and CONTINUE always begin with both off.
            m_rcSeqMgr.bMirrorMode = false;
            m_rcSeqMgr.bTpsMode = false;
            
            // Copies the black set a few lines above, so it must come after that assignment.
            m_cSceneTexture.sBgColor = m_rcSys.sBackGroundColor;
            
            // BGM
            clsSoundMgr.RS().play( "se_fanfare_0" );
            
            // Applies to every signed-in profile; a confirmed choice in Update later replaces it
            // with UsingScoreboards or Danger.
            foreach( SignedInGamer cG in Gamer.SignedInGamers ){
                 cG.Presence.PresenceMode = GamerPresenceMode.WaitingForPlayers;
            }
        }
        
        /// <summary>シングルトンへの参照渡し。</summary>
        public static clsEasyMenu RS()
        {
            // Stops through SUPER_ASSERT when no menu has been constructed yet; otherwise returns
            // the instance stored by the latest constructor.
            cyviLix.clskMisc.SUPER_ASSERT(
                clsEasyMenu.tSingletonInstance != null ,
                0x11074D45u , "... not exsit Singleton"
            );
            return ( clsEasyMenu.tSingletonInstance );
        }
        #endregion
        
        //------------------------------------------------------------------------------
        
        // カーソル
        private enum enmCursor
        {
            /// <summary>
            /// Order matters: Update moves by adding or subtracting 1, and Draw derives the
            /// player-model row from the numeric value, so entries must match the order in which
            /// the text rows are drawn. The two mode entries sit between START and CONTINUE so that
            /// they can be skipped as a block.
            /// </summary>
            CS___START ,
            CS___START_MIRROR_MODE ,
            CS___START_TPS_MODE ,
            CS___CONTINUE ,
            CS___CREDIT ,
            CS___HELP ,
            CS___LANGUAGE ,
            CS___CAMERA ,
            CS___FINISH ,
            /// <summary>
            /// Not a selectable entry; it only appears for a moment when moving down from FINISH,
            /// before limitLoop runs.
            /// </summary>
            CS___MAX ,
        }
        
        // パッド入力ビット
        private const uint PAD_UP    = clskPad.P_UP | clskPad.P_A1_UP;
        private const uint PAD_DOWN  = clskPad.P_DOWN | clskPad.P_A1_DOWN;
        private const uint PAD_A     = clskPad.P_A;
        /// <summary>
        /// Tested first on the merged pad and then on each player's own pad, to find which profile
        /// pressed it.
        /// </summary>
        private const uint PAD_Y     = 0x00000004u;
        /// <summary>
        /// This includes P_A, so pressing A on LANGUAGE or CAMERA also passes the confirm check in
        /// Update; the switch has no case for those two entries, so only the toggle takes effect.
        /// </summary>
        private const uint PAD_START = clskPad.P_A | clskPad.P_ST;
        
        // フィールド参照
            // カメラ
        private clsCamera			m_rcCamera;
        
            // 部品
        private Effect				m_rcEffect;
        
            // 描画モジュール
        private clskRender3d		m_rcRender3d;
        private clskRender2d		m_rcRender2d;
        
            // 進行管理モジュール
        private clsSeqMgr			m_rcSeqMgr;
        
            // メニューカーソル
        private enmCursor			m_eCursor = enmCursor.CS___START;
        
        // テクスチャハンドル
        private clsBlocks[]				m_acBlock = new clsBlocks[ 4 ];
        
        // テクスチャハンドル
        private clsBlocks				m_cBlock_uiX;
        private clsBlocks				m_cBlock_maker;
        
        // テクスチャハンドル
        private clsBlocks[]				m_acBlock_player = new clsBlocks[ 2 ];
        
        /// <summary>
        /// The Y rotation of the logo in radians. Draw adds elapsed seconds to it, so the logo
        /// turns at one radian per second.
        /// </summary>
        private float			m_f32RotSec;
        
        /// <summary>
        /// Stays true until storage has finished loading and reports a save file; it lets the
        /// cursor jump to CONTINUE only once.
        /// </summary>
        private bool			m_bBoot = true;
        
        // レンダーテクスチャ
        private clskRenderTarget		m_cSceneTexture = new clskRenderTarget( 1280 , 720 , SurfaceFormat.Color , DepthFormat.Depth24Stencil8 );
        
        /// <summary>
        /// 更新⇒共有データ書き込んでください。
        /// </summary>
        public sealed override void Update( GameTime cGameTimeI )
        {
            // メニュー
            if( clskPeripheral.RS().cPadM.trig( PAD_UP ) )
            {
                // With no clears the mirror and TPS entries are hidden, so moving up from CONTINUE
                // goes straight to START instead of stopping on them.
                if( m_rcSeqMgr.s32ClearCnt == 0 && m_eCursor == enmCursor.CS___CONTINUE ){
                    m_eCursor = enmCursor.CS___START;
                }
                else
                {
                    // Moving up from CS___START gives -1 here; the limitLoop call below receives
                    // START and FINISH as its bounds.
                    m_eCursor = ( enmCursor )( m_eCursor - 1 );
                }
                // Plays on every move, including a move that wraps around.
                clsSoundMgr.RS().play( "se_adv_cursor_0" );
            }
            else if( clskPeripheral.RS().cPadM.trig( PAD_DOWN ) )
            {
                // Mirror of the up case: from START with no clears the cursor skips both hidden
                // entries and lands on CONTINUE.
                if( m_rcSeqMgr.s32ClearCnt == 0 && m_eCursor == enmCursor.CS___START ){
                    m_eCursor = enmCursor.CS___CONTINUE;
                }
                else
                {
                    // Moving down from CS___FINISH gives CS___MAX, which also lies outside the
                    // bounds passed to limitLoop.
                    m_eCursor = ( enmCursor )( m_eCursor + 1 );
                }
                clsSoundMgr.RS().play( "se_adv_cursor_0" );
            }
            // スクロール
            clskMisc.limitLoop( ref m_eCursor , enmCursor.CS___START , enmCursor.CS___FINISH  );
            
            // ゲンゴ
            if( m_eCursor == enmCursor.CS___LANGUAGE && clskPeripheral.RS().cPadM.rep( PAD_A ) ){
                // XOR with 1 flips between 0 and 1. Every two-element string table and every
                // m_acBlock lookup in this class uses this value as an index, so it must stay in
                // that range.
                m_rcSys.s32Language ^= 1;
                clsSoundMgr.RS().play( "se_adv_cursor_0" );
            }
            // カメラ
            if( m_eCursor == enmCursor.CS___CAMERA && clskPeripheral.RS().cPadM.rep( PAD_A ) ){
                // Draw labels false as normal and true as classic; the flag lives in clsSeqMgr, so
                // it stays set after the menu is left.
                m_rcSeqMgr.bOptionCameraMode = !m_rcSeqMgr.bOptionCameraMode;
                clsSoundMgr.RS().play( "se_adv_cursor_0" );
            }
            
            // 下で利用するため
            bool bKeyIn = false;
            
            // 読込がロード中でない。
            if( clsStorage.RS().bBoot == false )
            {
                // If loading ends with no save file, m_bBoot stays true and the test runs again
                // every frame; once a file is reported, the cursor is set to CONTINUE and the test
                // never fires again.
                if( m_bBoot && clsStorage.RS().bExistFile )
                {
                    m_bBoot = false;
                    m_eCursor = enmCursor.CS___CONTINUE;
                }
                // Confirm is read only after loading ends, and only while no fade is active. A
                // press at any other time is dropped, not queued.
                if( clskPeripheral.RS().cPadM.trig( PAD_START ) || bKeyIn )
                {
                    // フェード処理中？（多重遷移禁止
                    if( clskFade.RS() == null || clskFade.RS().isMaxAndDead() ){
                        // Only START, the two modes, CONTINUE, CREDIT, HELP and FINISH act here.
                        // LANGUAGE, CAMERA and the out-of-range values fall through without
                        // effect.
                        switch( m_eCursor )
                        {
                            // START discards stored progress through reinit, whereas CONTINUE
                            // keeps the loaded data.
                            case enmCursor.CS___START :
                                // ゲームウィンドウへ移行
                                m_rcSeqMgr.changeSeq( clsSeqMgr.enmSeq.EQ___GAME );
                                // データ初期化
                                clsStorage.RS().reinit();
                                clsSoundMgr.RS().play( "se_adv_ok_0" );
                                // プレゼンス設定
                                foreach( SignedInGamer cG in Gamer.SignedInGamers ){
                                     cG.Presence.PresenceMode = GamerPresenceMode.UsingScoreboards;
                                }
                                break;
                                
                            // Same as START plus bMirrorMode; because the constructor cleared both
                            // flags, this is the only mode flag set when the game begins.
                            case enmCursor.CS___START_MIRROR_MODE :
                                // ゲームウィンドウへ移行
                                m_rcSeqMgr.changeSeq( clsSeqMgr.enmSeq.EQ___GAME );
                                m_rcSeqMgr.bMirrorMode = true;
                                // データ初期化
                                clsStorage.RS().reinit();
                                clsSoundMgr.RS().play( "se_adv_ok_0" );
                                // プレゼンス設定
                                foreach( SignedInGamer cG in Gamer.SignedInGamers ){
                                     cG.Presence.PresenceMode = GamerPresenceMode.Danger;
                                }
                                break;
                                
                            // Same as START plus bTpsMode, with the Danger presence used by the
                            // mirror entry.
                            case enmCursor.CS___START_TPS_MODE :
                                // ゲームウィンドウへ移行
                                m_rcSeqMgr.changeSeq( clsSeqMgr.enmSeq.EQ___GAME );
                                m_rcSeqMgr.bTpsMode = true;
                                // データ初期化
                                clsStorage.RS().reinit();
                                clsSoundMgr.RS().play( "se_adv_ok_0" );
                                // プレゼンス設定
                                foreach( SignedInGamer cG in Gamer.SignedInGamers ){
                                     cG.Presence.PresenceMode = GamerPresenceMode.Danger;
                                }
                                break;
                                
                            case enmCursor.CS___CONTINUE :
                                // Needs both a finished load and the full version. Otherwise the
                                // refusal sound plays and the menu stays. Draw dims this row on a
                                // different test: no save file, or trial mode.
                                if( clsStorage.RS().bLoaded && !Guide.IsTrialMode )
                                {
                                    // ゲームウィンドウへ移行
                                    m_rcSeqMgr.changeSeq( clsSeqMgr.enmSeq.EQ___GAME );
                                    clsSoundMgr.RS().play( "se_adv_ok_0" );
                                    // プレゼンス設定
                                    foreach( SignedInGamer cG in Gamer.SignedInGamers ){
                                         cG.Presence.PresenceMode = GamerPresenceMode.UsingScoreboards;
                                    }
                                }
                                else
                                {
                                    clsSoundMgr.RS().play( "se_adv_no_0" );
                                }
                                break;
                                
                            // Unlike the other transitions, this one plays no confirm sound.
                            case enmCursor.CS___CREDIT :
                                // クレジットウィンドウへ移行
                                m_rcSeqMgr.changeSeq( clsSeqMgr.enmSeq.EQ___CREDIT );
                                break;
                            
                            case enmCursor.CS___HELP :
                                // ヘルプウィンドウへ移行
                                m_rcSeqMgr.changeSeq( clsSeqMgr.enmSeq.EQ___HELP );
                                clsSoundMgr.RS().play( "se_adv_ok_0" );
                                break;
                                
                            case enmCursor.CS___FINISH :
                                // Only sets clsGame1.bFinish; there is no sequence change and no
                                // sound.
                                clsGame1.RS().bFinish = true;
                                break;
                        }
                    }
                }
            }
            
            // マーケットプレイス
            if( Guide.IsTrialMode )
            {
                // Becomes true once any player's marketplace request has been issued this frame.
                bool bReq = false;
                // The merged pad shows that someone pressed Y; the loop then finds which signed-in
                // player it was, so the marketplace opens under that player's index.
                if( clskPeripheral.RS().cPadM.trig( PAD_Y ) )
                {
                    foreach( SignedInGamer cG in Gamer.SignedInGamers )
                    {
                        // The pad is looked up by the gamer's PlayerIndex, so a Y press counts
                        // only on the controller that belongs to a profile signed in to Live.
                        if( cG.IsSignedInToLive && clskPeripheral.RS().getPad( (int)cG.PlayerIndex ).trig( PAD_Y ) )
                        {
                            Guide.ShowMarketplace( cG.PlayerIndex );
                            bReq = true;
                        }
                    }
                    // Refusal sound when Y was pressed but no player signed in to Live pressed it
                    // on their own pad.
                    if( !bReq ){
                        clsSoundMgr.RS().play( "se_adv_no_0" );
                    }
                }
            }
            
            // The base update runs after all menu logic, including after any changeSeq call made
            // this frame.
            base.Update( cGameTimeI );
        }
        
        // 反射描画
        // ※ポストエフェクト対策として、外からレンダリングする必要がある。
        private void renderReflect()
        {
            // Redirects drawing to the menu's own 1280×720 target until resetRenderTarget below.
            // Draw must call this before it binds the post-effect target, or the capture would
            // replace that binding.
            m_cSceneTexture.setRenderTarget( true );
            
            // 行列リセット
            m_rcRender3d.setMatrix();
            
            // モデルシェーダ
            m_rcEffect.CurrentTechnique = m_rcEffect.Techniques[ "technique_PNC" ];
            
            Matrix		cWorldMtx;
            
                    // Identity world and no texture for this pass, the same setup Draw repeats
                    // later for the main pass.
                    cWorldMtx = Matrix.Identity;
            m_rcRender3d.setWorldMatrix( ref cWorldMtx );
            
            m_rcRender3d.resetTexture();
            
            // カメラ姿勢を固定させて反射描画
            m_rcCamera.sPositionVec_dest = m_rcCamera.sPositionVec = new Vector3( 0f , -20f , 60f );
            // The camera is placed below the logo at y = -20 and updated, so this capture views
            // the logo from underneath.
            m_rcCamera.update();
            
            // Same Y rotation as the main logo but without its 13.5 upward offset. It reads the
            // angle before Draw adds this frame's elapsed time.
            cWorldMtx = Matrix.CreateRotationY( m_f32RotSec ) * Matrix.CreateTranslation( new Vector3( 0f, 0f, 0f ) );
            
            // Only the language-specific logo is captured; particles, text and the other models
            // appear only in the main pass.
            clsBlocks cBlockMan = m_acBlock[ m_rcSys.s32Language ];
            
            // ブロック群を描画
            cBlockMan.render( ref cWorldMtx );
            
            // Puts the camera back at y = +20 and updates it, so the main pass in Draw sees the
            // logo from above. Without this, everything in the main pass would also be drawn from
            // below.
            m_rcCamera.sPositionVec_dest = m_rcCamera.sPositionVec = new Vector3( 0f , 20f , 60f );
            m_rcCamera.update();
            
            // Ends the capture; Draw later reads the result through m_cSceneTexture.getTexture.
            m_cSceneTexture.resetRenderTarget();
        }
        /// <summary>
        /// Draws in a fixed order: light parameters, then the reflection capture, then everything
        /// else into the post-effect scene texture, and renderPostEffect last, so the post effect
        /// covers every element drawn here.
        /// </summary>
        public sealed override void Draw( GameTime cGameTimeI )
        {
            Microsoft.Xna.Framework.Matrix cRotMx;
            // Ambient at 0.3 on every channel keeps faces that point away from the light visible.
            m_rcEffect.Parameters[ "gMaterialAmbientColor4" ].SetValue( new Vector4( 0.3f , 0.3f , 0.3f , 0.3f ) );
            Microsoft.Xna.Framework.Vector3		cLightVec;
            cLightVec = new Vector3( 1 , 0 , 1 );
            // (1, 0, 1) normalizes to about (0.707, 0, 0.707), a light direction lying flat in the
            // XZ plane.
            cLightVec.Normalize();
            m_rcEffect.Parameters[ "gLightDir3" ].SetValue( cLightVec );
            
            // Full-white diffuse light, so block colors come through unchanged where the light
            // hits them directly.
            m_rcEffect.Parameters[ "gLightDiffuseColor4" ].SetValue( new Vector4( 1f , 1f , 1f , 1f ) );
            
            // 反射描画
            renderReflect();
            
            // The post effect's scene texture receives everything drawn from here on.
            clsPostEffect rcPostEffect = clsPostEffect.RS();
            
            // ポストエフェクト有効
            rcPostEffect.setGlareDef( clsPostEffect.EGLARELIBTYPE.GLT_CHEAPLENS );
            
            // Gives the post-effect target the same black background as the menu's own target.
            rcPostEffect.cSceneTexture.sBgColor = m_rcSys.sBackGroundColor;
            
            // Binding happens after renderReflect has already restored the previous target.
            rcPostEffect.cSceneTexture.setRenderTarget( true );
            
            // 行列リセット
            m_rcRender3d.setMatrix();
            
            // モデルシェーダ
            m_rcEffect.CurrentTechnique = m_rcEffect.Techniques[ "technique_PNC" ];
            
            Matrix		cWorldMtx;
            
                    cWorldMtx = Matrix.Identity;
            m_rcRender3d.setWorldMatrix( ref cWorldMtx );
            
            m_rcRender3d.resetTexture();
            
            // The angle advances in Draw, not in Update, by the update step length; renderReflect
            // used the value from before this addition.
            m_f32RotSec += m_rcSys.f32ElapsedSec_update;
            
            // 反射テクスチャ描画
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.None;
            {
                // Builds a quad 1280 by 720 with every corner at z = -0.1; depth testing is off
                // while it draws, so it lies under everything drawn afterwards.
                float f32X = 0f;
                float f32U = 0f;
                float f32H = -0.1f;
                float f32W = 1280f;
                float f32V = 720f;
                float f32Z = -0.1f;
                
                // Alpha 0.2 turns the captured logo into a faint copy.
                Color	cColor_HB = new Color( 1f , 1f , 1f , 0.2f );
                
                // The v coordinate is 1 at y = 0 and 0 at y = 720, opposite to the position, so
                // the capture appears flipped vertically, like a reflection.
                VertexPositionColorTexture[]	acPolygon = new VertexPositionColorTexture[]
                {
                    new VertexPositionColorTexture( new Vector3( f32X , f32U , f32H ) , cColor_HB , new Vector2( 0f , 1f ) ) ,
                    new VertexPositionColorTexture( new Vector3( f32W , f32U , f32H ) , cColor_HB , new Vector2( 1f , 1f ) ) ,
                    new VertexPositionColorTexture( new Vector3( f32X , f32V , f32Z ) , cColor_HB , new Vector2( 0f , 0f ) ) ,
                    new VertexPositionColorTexture( new Vector3( f32W , f32V , f32Z ) , cColor_HB , new Vector2( 1f , 0f ) ) ,
                };
                
                m_rcRender2d.setMatrix();
                m_rcRender2d.setTexture( m_cSceneTexture.getTexture );
                // Four vertices in strip order make two triangles covering the quad.
                m_rcRender2d.data( PrimitiveType.TriangleStrip, acPolygon , 2 );
            }
            // Depth is restored before the logo draws, so the logo blocks hide one another
            // correctly.
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;
            
            clsBlocks	cBlockMenu = m_acBlock[ m_rcSys.s32Language ];
            // The companion model for the same language; its block positions are the rest
            // positions that the jittered logo blocks return to.
            clsBlocks	cBlockData = m_acBlock[ m_rcSys.s32Language + 2 ];
            // Bit 8 of s32GameCnt is set for 256 consecutive counts out of every 512, so the logo
            // alternates between equal scatter and settle phases. For example, counts 256–511
            // scatter, while 0–255 and 512–767 settle.
            if( ( m_rcSys.s32GameCnt & 0x100 ) != 0 )
            {
                // むちゃくちゃ
                foreach( clsSetBlock c in cBlockMenu.sSetBlockList )
                {
                    // The offsets are added on every frame of the phase, so the blocks drift
                    // further apart the longer the phase runs.
                    c.m_sPos.X += clskMath.frandPM( 0.35f );
                    c.m_sPos.Y += clskMath.frandPM( 0.35f );
                    c.m_sPos.Z += clskMath.frandPM( 0.35f );
                }
            }
            else
            {
                // The counter pairs each logo block with the block at the same index in
                // cBlockData, so that model must hold at least as many blocks as cBlockMenu.
                int s32Cnt = 0;
                // LinearIpoVec gets each position both as source and destination, with the
                // matching rest position and 0.05 as its other arguments; the result is written
                // back into the block's own position.
                foreach( clsSetBlock c in cBlockMenu.sSetBlockList )
                {
                    // カックン
                    clskMath.LinearIpoVec( ref c.m_sPos , ref c.m_sPos , ref cBlockData.sSetBlockList[ s32Cnt ].m_sPos , 0.05f );
                    
                    // Advanced after every block so the two lists stay matched index by index.
                    s32Cnt++;
                }
            }
            
            // 変更済み反映
            cBlockMenu.updateVb();
            
            // The main logo sits 13.5 units up and turns by the same m_f32RotSec as the reflected
            // copy.
            cRotMx = Matrix.CreateRotationY( m_f32RotSec ) * Matrix.CreateTranslation( new Vector3( 0f , 13.5f , 0f ) );
            
            // ブロック群を描画
            cBlockMenu.render( ref cRotMx );
            
            // パーティクル描画
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            // Under DepthRead, particles test against the logo's depth but write none of their
            // own, so they don't hide one another.
            clsParticleMgr.RS().render();
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;
            
            // EasyMenuの描画
            {
                // Text grid origin. With any clears the list starts 3 rows higher to make room for
                // the two extra entries of 2 rows each: rows run 24–36 without clears and 21–37
                // with them.
                int s32MX = 34;
                int s32MY = 24;
                if( 0 < m_rcSeqMgr.s32ClearCnt )
                {
                    s32MY -= 3;
                }
                {
                    {
                        // 体験版での案内
                        if( Guide.IsTrialMode )
                        {
                            // These calls run only in trial mode; GPC receives three fresh random
                            // bytes every frame.
                            cyviLix.clskMisc.GPS( 1.1f );
                            cyviLix.clskMisc.GPC( (byte)cyviLix.clskMath.rand( 256 ) , (byte)cyviLix.clskMath.rand( 256 ) , (byte)cyviLix.clskMath.rand( 256 ) );
                            cyviLix.clskMisc.GP( s32MX - 26 , 26 , new string[]{
                                                                  "- オ タ メ シ バ ン -"
                                                                 ,"- trial version -"
                                                             }[ m_rcSys.s32Language ] );
                            // The scale is 0.3 plus 0.035 times a sine of f32GameCnt, so it swings
                            // between 0.265 and 0.335.
                            cRotMx = Matrix.CreateScale( 0.300f +
                                                         ( (float)Math.Sin( m_rcSys.f32GameCnt * 0.5f ) ) * 0.035f
                                                       ) *
                                     Matrix.CreateTranslation( new Microsoft.Xna.Framework.Vector3( -37f , -10 , 0 ) );
                            m_cBlock_uiX.render( ref cRotMx );
                            cyviLix.clskMisc.GPC( Color.White );
                            cyviLix.clskMisc.GP( s32MX - 23 , 28 , new string[]{
                                                                  "カンゼンバンヲコウニュウ"
                                                                 ,"Purchase full"
                                                             }[ m_rcSys.s32Language ] );
                        }
                        cyviLix.clskMisc.GPI();
                        {
                            {
                                {
                                    {
                                        {
                                            {
                                                {
                                                    {
                                                        {
                                                            {
                                                                {
                                                                    {
                                                                        {
                                                                            {
                                                                                {
                                                                                    {
                                                                                        // The first row is always START, at the origin row.
                                                                                        cyviLix.clskMisc.GP( s32MX , s32MY , new string[]{
                                                                                                                       "ハジメカラ"
                                                                                                                      ,"start"
                                                                                                                  }[ m_rcSys.s32Language ] );
                                                                                        s32MY += 2;
                                                                                        
                                                                                        // The extra rows are drawn on the same s32ClearCnt
                                                                                        // test that Update uses to skip them, so the text
                                                                                        // and the cursor stay in step.
                                                                                        if( 0 < m_rcSeqMgr.s32ClearCnt ){
                                                                                            cyviLix.clskMisc.GP( s32MX , s32MY , new string[]{
                                                                                                                           "ハジメカラ : ミラーモード"
                                                                                                                          ,"start : mirror mode"
                                                                                                                      }[ m_rcSys.s32Language ] );
                                                                                            s32MY += 2;
                                                                                            cyviLix.clskMisc.GP( s32MX , s32MY , new string[]{
                                                                                                                           "ハジメカラ : TPSカメラモード"
                                                                                                                          ,"start : TPS camera mode"
                                                                                                                      }[ m_rcSys.s32Language ] );
                                                                                            s32MY += 2;
                                                                                        }
                                                                                        
                                                                                        // 消えてるかチェック
                                                                                        if( !clsStorage.RS().bExistFile || Guide.IsTrialMode ){
                                                                                            // 暗くする
                                                                                            cyviLix.clskMisc.GPC( 0.2f , 0.2f , 0.2f );
                                                                                        }
                                                                                        
                                                                                        // This row gets the 0.2 GPC values when there is no
                                                                                        // save file or in trial mode.
                                                                                        cyviLix.clskMisc.GP( s32MX , s32MY , new string[]{
                                                                                                                       "ツヅキカラ"
                                                                                                                      ,"continue"
                                                                                                                  }[ m_rcSys.s32Language ] );
                                                                                        s32MY += 2;
                                                                                        // Resetting to Color.White right after CONTINUE
                                                                                        // limits the 0.2 values to that one row.
                                                                                        cyviLix.clskMisc.GPC( Color.White );
                                                                                        cyviLix.clskMisc.GP( s32MX , s32MY , new string[]{
                                                                                                                       "クレジット"
                                                                                                                      ,"credit"
                                                                                                                  }[ m_rcSys.s32Language ] );
                                                                                        s32MY += 2;
                                                                                        cyviLix.clskMisc.GP( s32MX , s32MY , new string[]{
                                                                                                                       "ヘルプ"
                                                                                                                      ,"help"
                                                                                                                  }[ m_rcSys.s32Language ] );
                                                                                        s32MY += 2;
                                                                                        // The label holds both languages, only swapped in
                                                                                        // order, so it can be read whichever language is
                                                                                        // active.
                                                                                        cyviLix.clskMisc.GP( s32MX , s32MY , new string[]{
                                                                                                                       "ゲンゴヘンコウ / language"
                                                                                                                      ,"language / ゲンゴヘンコウ"
                                                                                                                  }[ m_rcSys.s32Language ] );
                                                                                        s32MY += 2;
                                                                                        {
                                                                                            // The option name comes first, and its value is
                                                                                            // chosen from bOptionCameraMode below.
                                                                                            string cOption = new string[]{
                                                                                                                 "カメラヘンコウ"
                                                                                                                ,"camera"
                                                                                                             }[ m_rcSys.s32Language ];
                                                                                            if( !m_rcSeqMgr.bOptionCameraMode ){
                                                                                                cyviLix.clskMisc.GP( s32MX , s32MY , "{0} : {1}" , cOption , new string[]{
                                                                                                                                              "ノーマル"
                                                                                                                                             ,"normal"
                                                                                                                                         }[ m_rcSys.s32Language ] );
                                                                                            } else {
                                                                                                cyviLix.clskMisc.GP( s32MX , s32MY , "{0} : {1}" , cOption , new string[]{
                                                                                                                                              "ナツカシノ"
                                                                                                                                             ,"classic"
                                                                                                                                         }[ m_rcSys.s32Language ] );
                                                                                            }
                                                                                            s32MY += 2;
                                                                                        }
                                                                                        cyviLix.clskMisc.GP( s32MX , s32MY , new string[]{
                                                                                                                       "ゲームヲヤメル"
                                                                                                                      ,"finish game"
                                                                                                                  }[ m_rcSys.s32Language ] );
                                                                                        s32MY += 2;
                                                                                        
                                                                                        // カクゴ
                                                                                        int nCursor = (int)m_eCursor;
                                                                                        // Without clears the two hidden entries aren't
                                                                                        // drawn, so every index above START moves up two
                                                                                        // rows: CONTINUE (3) lands on row 1 and FINISH (8)
                                                                                        // on row 6. START stays on row 0.
                                                                                        if( m_rcSeqMgr.s32ClearCnt == 0 && 0 < (int)m_eCursor ){
                                                                                            nCursor -= 2;
                                                                                        }
                                                                                        // The player model's height for row 0; with clears
                                                                                        // the list starts higher, so it rises by 4.4, from
                                                                                        // -6 to -1.6.
                                                                                        float	z = -6;
                                                                                        if( 0 < m_rcSeqMgr.s32ClearCnt )
                                                                                        {
                                                                                            z += 4.4f;
                                                                                        }
                                                                                        // Rows are 3.1 units apart. For example, with no
                                                                                        // clears and the cursor on HELP (5, adjusted to 3),
                                                                                        // y = -6 - 3 × 3.1 = -15.3; with clears and HELP at
                                                                                        // 5, y = -1.6 - 15.5 = -17.1.
                                                                                        cRotMx = Matrix.CreateScale( 0.110f ) *
                                                                                        	     Matrix.CreateRotationX( -0.5f ) *
                                                                                                 Matrix.CreateTranslation( new Microsoft.Xna.Framework.Vector3( -10.5f , z - nCursor * 3.1f , -10 ) );
                                                                                        // s32TonTon picks between the melee and walk models
                                                                                        // loaded in the constructor.
                                                                                        m_acBlock_player[ m_rcSys.s32TonTon ].render( ref cRotMx );
                                                                                        
                                                                                        cyviLix.clskMisc.GPC( (byte)cyviLix.clskMath.rand( 256 ) , (byte)cyviLix.clskMath.rand( 256 ) , (byte)cyviLix.clskMath.rand( 256 ) );
                                                                                        cyviLix.clskMisc.GP( s32MX - 17 , 39 , "(c)2012           all rights reserved." );
                                                                                        
                                                                                        // The maker logo scale swings only slightly, 0.3 ±
                                                                                        // 0.005, at a slower rate of 0.2 per count.
                                                                                        cRotMx = Matrix.CreateScale( 0.300f +
                                                                                                                     ( (float)Math.Sin( m_rcSys.f32GameCnt * 0.2f ) ) * 0.005f
                                                                                        	                       ) *
                                                                                        	     Matrix.CreateRotationX( -0.3f ) *
                                                                                                 Matrix.CreateTranslation( new Microsoft.Xna.Framework.Vector3( -10.5f , -22.8f , 0 ) );
                                                                                        m_cBlock_maker.render( ref cRotMx );
                                                                                        {
	                                                                                        // f32Post swings by ±0.002. It is reused below,
	                                                                                        // scaled by 10, for the version text's GPS value, so
	                                                                                        // the model and the text pulse together.
	                                                                                        float f32Post = (float)Math.Sin( m_rcSys.f32GameCnt * 0.2f ) * 0.002f;
                                                                                        	cRotMx = Matrix.CreateScale( 0.150f +
                                                                                        	                             f32Post
                                                                                            	                       ) *
                                                                                            	     Matrix.CreateRotationZ( 0.350f ) *
                                                                                                     Matrix.CreateTranslation( new Microsoft.Xna.Framework.Vector3( 36.2f , -21.5f , 0 ) );
                                                                                            // The rest-position model is also drawn on its own,
                                                                                            // small and tilted by 0.35 around Z, at x = 36.2, y
                                                                                            // = -21.5.
                                                                                            cBlockData.render( ref cRotMx );
                                                                                            
                                                                                            cyviLix.clskMisc.GPC( Color.White );
                                                                                            cyviLix.clskMisc.GPS( 0.700f + f32Post * 10f );
                                                                                            cyviLix.clskMisc.GPR( -0.2f );
                                                                                            // GP2 takes what look like screen-pixel coordinates
                                                                                            // on the 1280×720 layout, unlike the row grid that
                                                                                            // GP uses.
                                                                                            cyviLix.clskMisc.GP2( 1090 , 630 , clsGame1.g_sVersion );
                                                                                        }
                                                                                        cyviLix.clskMisc.GPI();
                                                                                        
                                                                                        // ポストエフェクトをかける
                                                                                        rcPostEffect.renderPostEffect();
                                                                                        
                                                                                        // The base draw runs after the post effect, so
                                                                                        // anything the base class draws isn't processed by
                                                                                        // it.
                                                                                        base.Draw( cGameTimeI );
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
