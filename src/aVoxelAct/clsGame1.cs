/*
 * Hosts the XNA game loop for a voxel game and holds process-wide settings: folder name prefixes,
 * tuning constants, a shared unit-cube mesh and three always-loaded textures. The constructor
 * fixes a 1280×720 windowed back buffer and a 60 Hz fixed step. Initialize then builds the sprite
 * batch, camera, viewport and the cube's vertex and index buffers before base.Initialize lets XNA
 * call LoadContent, which creates the particle, sound, storage and sequence managers and loads the
 * textures. Each frame Update restarts the shared stopwatch, exits on Escape or when bFinish is
 * set, and ticks the camera and sound manager. Draw clears the screen, restores render states and
 * may overlay an auto-save notice.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using cyviLix;

namespace aVoxelAct
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class clsGame1 : Microsoft.Xna.Framework.Game
    {
        #region 静的メンバ変数
        /// <summary>
        /// Created by the static field initializer, so this single instance exists before any
        /// static member of the class is first used; RS hands it out.
        /// </summary>
        private static clsGame1 tSingletonInstance = new clsGame1();
        //ファイルアクセスが冗長だから先に名前を決めておく
        public static string g_cBlockFolder = @"blocks\";
        /// <summary>
        /// Concatenation makes this the prefix blocks\_opt_, and the debug variants below prepend a
        /// path four directories up.
        /// </summary>
        public static string g_cOpt = g_cBlockFolder + @"_opt_";
        public static string g_cBlockFolder_debug = @"..\..\..\..\aBlockManContent\" + g_cBlockFolder;
        public static string g_cOpt_debug = g_cBlockFolder_debug + @"_opt_";

        public static string g_sVersion = @"v1.1";

        public const float g_ofClipK_updateX = 1.35f;
        public const float g_ofClipK_updateY = 2.4f;

        public const float g_ofClipK_renderX = 1.1f;
        public const float g_ofClipK_renderY = 1.9555556f;
        public const float g_ofClipK_BigSize30 = 2.35f;

        public const float g_ofPortalRangeX = 250f;
        public const float g_ofPortalRangeY = 135f;

        #endregion
        private clsPostEffect m_cPostEffect;
        /// <summary>
        /// Unit block size and its half; every cube vertex below sits at ±0.5, so a block spans
        /// exactly one unit per axis.
        /// </summary>
        private const float m_of32BlockSize = 1;
        private const float m_of32BlockSize_h = 0.5f;
        private const float DRAW_W = 1f;//ブロック幅
        private const float DRAW_H = 1f;
        private const float DRAW_Z = 1f;
        private const float DRAW_W_h = 0.5f;
        private const float DRAW_H_h = 0.5f;
        private const float DRAW_Z_h = 0.5f;
        /// <summary>
        /// Twenty-four vertices, four per face, so each face carries its own outward normal instead
        /// of sharing corners. Faces run +Z, -Z, -X, +X, +Y, -Y, and each ASCII sketch gives the x
        /// and y signs of that face's four corners in order.
        /// </summary>
        private readonly VertexPositionNormal[] m_sVertices_block_idx = new VertexPositionNormal[]
        {

//			- +
//			+ +
//			- -
//			+ -
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 0.0f, 1.0f)),
				new VertexPositionNormal(new Vector3(+DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 0.0f, 1.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 0.0f, 1.0f)),
				new VertexPositionNormal(new Vector3(+DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 0.0f, 1.0f)),

//			+ +
//			- +
//			+ -
//			- -
				new VertexPositionNormal(new Vector3(+DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 0.0f, -1.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 0.0f, -1.0f)),
				new VertexPositionNormal(new Vector3(+DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 0.0f, -1.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 0.0f, -1.0f)),

//			- +
//			- +
//			- -
//			- -
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(-1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(-1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(-1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(-1.0f, 0.0f, 0.0f)),
			
//			+ +
//			+ +
//			+ -
//			+ -
				new VertexPositionNormal(new Vector3(DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(1.0f, 0.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(1.0f, 0.0f, 0.0f)),

//			- +
//			+ +
//			- +
//			+ +
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, +DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, 1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, +DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, 1.0f, 0.0f)),

//			- -
//			+ -
//			- -
//			+ -
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, -1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, -DRAW_H_h, +DRAW_Z_h), new Vector3(0.0f, -1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(-DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, -1.0f, 0.0f)),
				new VertexPositionNormal(new Vector3(DRAW_W_h, -DRAW_H_h, -DRAW_Z_h), new Vector3(0.0f, -1.0f, 0.0f)),
        };

        /// <summary>
        /// Two triangles per face, 0-1-2 and 1-3-2, shifted by 4 for each face. Seen from outside,
        /// each triangle runs top-left, top-right, bottom-left, which is clockwise and therefore
        /// kept by the CullCounterClockwise state set in Delegate_DP_callback.
        /// </summary>
        private short[] m_Indices_block = new short[]
        {
				0, 1, 2,
				1, 3, 2,
				4, 5, 6,
				5, 7, 6,
				8, 9, 10,
				9, 11, 10,
				12, 13, 14,
				13, 15, 14,
				16, 17, 18,
				17, 19, 18,
				20, 21, 22,
				21, 23, 22
        };


        /// <summary>
        /// 36 is the length of the index array (12 triangles × 3), while the vertex array holds 24
        /// entries; 12 is the triangle count used as a primitive count.
        /// </summary>
        public const int m_s32VertexNum_block = 36;
        public const int m_s32PrimitiveNum_block = 12;
        clskSys m_cSys;
        clskPeripheral m_rckPeripheral;
        GraphicsDeviceManager m_cGraphics;
        SpriteBatch m_cSpriteBatch;
        GraphicsDevice m_rcGraphicsDevice;
        clsCamera m_cCamera;
        clsSeqMgr m_cSeqMgr;
        bool m_bFinish;
        clsParticleMgr m_cParticleMgr;
        clsSoundMgr m_cSoundMgr;
        clsStorage m_cStorage;

        /// <summary>
        /// Static, yet filled only by the instance's Initialize, so the static getters below return
        /// null until that has run.
        /// </summary>
        static VertexBuffer m_cVb_block_idx;
        static IndexBuffer t_IndexBuffer_block;


        public clsGame1()
        {
            m_cGraphics = new GraphicsDeviceManager(this);
            m_cGraphics.PreferredBackBufferWidth = 1280;
            m_cGraphics.PreferredBackBufferHeight = 720;
            m_cGraphics.IsFullScreen = false;


            Content.RootDirectory = "Content";
            m_cSys = new clskSys(this, 60);

            // Fixed step of about 16.67 ms, so XNA schedules Update sixty times per second.
            TargetElapsedTime = TimeSpan.FromSeconds(1.0f / 60.0f);

            new clsEnd();
            m_cSys.f32SafeArea = 1.0f;
            // Registers the state-restoring callback with the shared library helper. It touches
            // m_rcGraphicsDevice, which is only assigned in Initialize, so it must not fire before
            // that.
            clskMisc.methodDelegate_ = Delegate_DP_callback;
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
        }

        public static clsGame1 RS()
        {
            // Asserts the instance exists before returning it; the static field initializer has
            // already set it.
            cyviLix.clskMisc.SUPER_ASSERT(tSingletonInstance != null, 0x45678966, "... not exsit Singleton");
            return tSingletonInstance;
        }
        /// <summary>
        /// Puts back counter-clockwise culling and the default depth-stencil state, so later
        /// geometry is culled and depth-tested the way the cube's clockwise winding expects.
        /// </summary>
        public void Delegate_DP_callback()
        {
            m_rcGraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // GraphicsDevice already exists here because XNA creates it before Initialize;
            // m_cSys.init then receives this batch by reference.
            m_cSpriteBatch = new SpriteBatch(GraphicsDevice);
            //カメラ
            m_cCamera = new clsCamera();

            m_cSys.init(ref m_cSpriteBatch);

            Viewport viewport = new Viewport();
            viewport.X = 0;
            viewport.Y = 0;
            viewport.Width = clskSys.s32Width;
            viewport.Height = clskSys.s32Height;
            viewport.MinDepth = 0;
            viewport.MaxDepth = 1;

            // Read from m_cSys after init, so init must run first; the viewport covers the clskSys
            // width and height with the full 0–1 depth range.
            m_rcGraphicsDevice = m_cSys.cGraphicsDevice;
            m_rcGraphicsDevice.Viewport = viewport;

            //~で明示しないとfalseになるみたいだけど、Windowsはデフォで用意しといて欲しいよほんと
            m_cGraphics.PreferMultiSampling = true;
            m_rcGraphicsDevice.PresentationParameters.MultiSampleCount = 4;


            m_rckPeripheral = clskPeripheral.RS();
            // Uploads the shared 24-vertex cube into the static vertex buffer through the library
            // helper, then fills a write-only 16-bit index buffer with the 36 cube indices.
            cyviLix.clskRender3d.RS().createVb<VertexPositionNormal>(m_sVertices_block_idx,
                 typeof(VertexPositionNormal), out m_cVb_block_idx);
            t_IndexBuffer_block = new IndexBuffer(m_rcGraphicsDevice,
    typeof(short), m_Indices_block.Length, BufferUsage.WriteOnly);
            t_IndexBuffer_block.SetData(m_Indices_block);

            // Kept last: XNA's base.Initialize initializes the components and calls LoadContent,
            // so the buffers and camera made above already exist by then.
            base.Initialize();
        }
        public static float of32BlockSize
        {
            get
            {
                return m_of32BlockSize;
            }
        }
        public static float of32BlockSize_h
        {
            get
            {
                return m_of32BlockSize_h;
            }
        }
        public static IndexBuffer IndexBuffer_block
        {
            get
            {
                return t_IndexBuffer_block;
            }
        }
        public static VertexBuffer cVb_block_idx
        {
            get
            {
                return m_cVb_block_idx;
            }
        }
        public static int s32VertexNum_block
        {
            get
            {
                return m_s32VertexNum_block;
            }
        }
        public static int s32PrimitiveNum_block
        {
            get
            {
                return m_s32PrimitiveNum_block;
            }
        }
        /// <summary>
        /// Indexed by enmAlwaysTex; TX___MAX is the slot count (3), so a new texture needs an enum
        /// entry placed before TX___MAX.
        /// </summary>
        private Texture2D[] m_cTextures = new Texture2D[(int)enmAlwaysTex.TX___MAX];

        public Texture2D[] cTextures
        {
            get { return m_cTextures; }
        }
        public enum enmAlwaysTex
        {
            TX___PAUSE,
            TX___SKY00,
            TX___INDIRECT00,
            TX___MAX,
        }
        public enum enmPri_Task
        {
            UI0 = 1000000000,
        }
        public enum enmPri_Render
        {
            UI0 = 1000000000,
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            m_cParticleMgr = new clsParticleMgr();


            m_cSoundMgr = new clsSoundMgr();
            m_cStorage = new clsStorage();


            m_cSeqMgr = new clsSeqMgr();

            // Fills each texture slot by its enum index, loading from the Texture folder under the
            // Content root set in the constructor.
            m_cTextures[(int)enmAlwaysTex.TX___PAUSE] = RS().Content.Load<Texture2D>(@"Texture\pause");
            m_cTextures[(int)enmAlwaysTex.TX___SKY00] = RS().Content.Load<Texture2D>(@"Texture\sky00");
            m_cTextures[(int)enmAlwaysTex.TX___INDIRECT00] = RS().Content.Load<Texture2D>(@"Texture\indirect00");
            m_cPostEffect = new clsPostEffect();

        }


        protected override void BeginRun()
        {

        }
        /// <summary>
        /// Called by XNA once after the game loop has ended, making this the last point at which
        /// the storage object is handled.
        /// </summary>
        protected override void EndRun()
        {
            m_cStorage.Join();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }
        /// <summary>
        /// Called at the start of every Draw. After the delegate restores culling and depth, it
        /// sets non-premultiplied alpha blending and wrapping linear sampling on slot 0, replacing
        /// any states left by earlier drawing.
        /// </summary>
        public void resetGraphicsDevice()
        {
            Delegate_DP_callback();
            //球上に画像を張り付けれるのにつかうw
            m_rcGraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            m_rcGraphicsDevice.BlendState = BlendState.NonPremultiplied;
            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;


        }
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Restarted at the top of every Update, so its reading covers only the current frame's
            // work from here on.
            m_cSys.cStopwatch.Reset();
            m_cSys.cStopwatch.Start();

            // Exit only requests shutdown, so the camera and sound updates below still run for
            // this frame.
            if (m_rckPeripheral.cKeyBoard.beta(Keys.Escape) || m_bFinish)
            {
                this.Exit();
            }
            m_cCamera.update();
            m_cSoundMgr.update();


            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

            GraphicsDevice.Clear(m_cSys.sBackGroundColor);

            resetGraphicsDevice();

            if (m_cStorage.bShouldStop)
            {
                // Bit 8 of the frame counter flips every 256 frames, so the notice shows for 256
                // frames and hides for 256, a 512-frame blink of about 8.5 s at 60 Hz.
                if ((m_cSys.s32GameCnt & (1 << 8)) == 0)
                {
                    clskMisc.GPC(Color.DarkRed);
                    clskMisc.GPS(1);
                    // Index 0 holds the Japanese text and 1 the English; s32Language must be 0 or
                    // 1 or the lookup throws.
                    string[] sText = { "- オートセーブ ハ ムコウデス -", "- Auto Save disabled -" };
                    clskMisc.GP2(500, 630, sText[m_cSys.s32Language]);
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Setting this to true makes the next Update call Exit.
        /// </summary>
        public bool bFinish
        {
            set { this.m_bFinish = value; }
            get { return m_bFinish; }
        }
    }//end of clsGame1
}
