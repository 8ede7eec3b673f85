/*
 * Runs a fixed chain of full-screen shader passes over a frame already drawn into the scene
 * target, builds bloom and a rotating star glare from its bright parts, and composites them back
 * onto the screen. renderPostEffect drives each frame in this order: optional rainbow tint, 4x4
 * downscale, bright pass, blur, 2x2 downscale, a two-direction bloom blur, several blur passes per
 * star streak, a merge of the streaks, then the final composite. Every pass shares one effect
 * object and the scratch arrays avSampleOffsets and avSampleWeights. Each helper therefore fills
 * and uploads them, draws, and releases its target before the next pass starts. setGlareDef picks
 * the preset rows that the star stage reads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace aVoxelAct {
    public class clsPostEffect : cyviLix.clskLikeTask {
        /// <summary>
        /// Set by the constructor and returned by RS(). It is null until the first instance is
        /// built, and after that it refers to the most recently built instance.
        /// </summary>
        private static clsPostEffect tSingletonInstance = null;

        private const int MAX_HDRs = 2;	// Max HDR targets to render to
        private const int MAX_SAMPLES = 16;	// Maximum texture grabs

        /// <summary>
        /// Slot 0 receives the merged star and slots 1 and 2 are the alternating targets for
        /// intermediate passes. Slot 4 plus the line index holds each line's last pass, so with
        /// MAX_STARLINES of 8 the highest slot used is 11, which is why the array has 12 entries.
        /// </summary>
        private const int NUM_STAR_TEXTURES = 12;
        private const int MAX_PASSES = 3;	// Max number of star filter passes
        private const int NUM_SAMPLES = 8;	// The number of taps; this value must match the definition in Effect1 (Star.frag)!
        private const int MAX_STARLINES = 8;	// Max number of star lines (star filter pass 1)

        /// <summary>
        /// Techniques are read from this reference while parameters are written through
        /// m_rcSys.cEffect, and the constructor assigns one from the other. Both must refer to the
        /// same effect for a pass to see its own parameters.
        /// </summary>
        private Effect m_rcEffect;
        private clsCamera m_rcCamera;
        private cyviLix.clskRender2d m_rcRender2d;
        /// <summary>
        /// Read only for bMirrorMode, which decides in dataAll_tex2 whether the final quad is
        /// flipped horizontally.
        /// </summary>
        private clsSeqMgr m_rcSeqMgr;

        /// <summary>
        /// Checked once per renderPostEffect call. When true, the rainbow result replaces the scene
        /// texture as the input to every later stage, including the final composite.
        /// </summary>
        private bool m_bEnableRainbow = false;

        // Scene
        private cyviLix.clskRenderTarget m_rcSceneRT;
        /// <summary>
        /// The only target with a depth-stencil format. renderPostEffect treats it as the
        /// unprocessed frame, and the cSceneTexture property exposes it.
        /// </summary>
        private cyviLix.clskRenderTarget m_cSceneTexture = new cyviLix.clskRenderTarget(1280, 720, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
		/// <summary>
		/// Written only by renderRainbowPostEffect. It needs no depth buffer because it only ever
		/// receives one full-screen quad.
		/// </summary>
		private cyviLix.clskRenderTarget m_cRainbowTexture = new cyviLix.clskRenderTarget(1280, 720, SurfaceFormat.Color, DepthFormat.None);
        
		// Render target used for HDR rendering
        private cyviLix.clskRenderTarget m_cRenderTrget_HDR = new cyviLix.clskRenderTarget(320, 180, SurfaceFormat.HdrBlendable, DepthFormat.None);

        // Pointer to the current adapted luminance texture
        private cyviLix.clskRenderTarget m_cAdaptedLuminanceTexture = new cyviLix.clskRenderTarget(1, 1, SurfaceFormat.Color, DepthFormat.None);

        // Textures for post process
        private cyviLix.clskRenderTarget m_cBrightPassTexture = new cyviLix.clskRenderTarget(322, 362, SurfaceFormat.Color, DepthFormat.None);
        /// <summary>
        /// Gauss-blurred copy of the bright pass. It is the source of every star line's first pass
        /// and, after a 2x2 downscale, of the bloom.
        /// </summary>
        private cyviLix.clskRenderTarget m_cStarSourceTexture = new cyviLix.clskRenderTarget(322, 362, SurfaceFormat.Color, DepthFormat.None);
        private cyviLix.clskRenderTarget m_cBloomSourceTexture = new cyviLix.clskRenderTarget(160, 90, SurfaceFormat.Color, DepthFormat.None);
        /// <summary>
        /// Ends each frame holding the finished bloom. The 5x5 blur writes here, the horizontal
        /// bloom writes texture 1, the vertical bloom writes back here, and the final pass samples
        /// this target.
        /// </summary>
        private cyviLix.clskRenderTarget m_cBloomTexture0 = new cyviLix.clskRenderTarget(160, 90, SurfaceFormat.Color, DepthFormat.None);
        private cyviLix.clskRenderTarget m_cBloomTexture1 = new cyviLix.clskRenderTarget(160, 90, SurfaceFormat.Color, DepthFormat.None);
        /// <summary>
        /// Filled in the constructor at a quarter of the back-buffer size, for example 320x180 for
        /// a 1280x720 buffer.
        /// </summary>
        private cyviLix.clskRenderTarget[] m_acStarTextures = new cyviLix.clskRenderTarget[NUM_STAR_TEXTURES]; 

        /// <summary>
        /// The RENDER sizes are the back-buffer size minus one and are used as the quad size for
        /// every intermediate pass. The final pass adds the one back, so it draws at the full size
        /// kept in the BUFFER fields.
        /// </summary>
        private int m_s32RENDER_SIZE_W;
        private int m_s32RENDER_SIZE_H;
        private int m_s32BUFFER_SIZE_W;
        private int m_s32BUFFER_SIZE_H;

        // Some structs used through the code

        private Vector4[] s_aaColor = new Vector4[NUM_SAMPLES * MAX_PASSES];

        /// <summary>
        /// Current preset row, replaced by setGlareDef. Its inclination and chromatic aberration
        /// are read on every renderPostEffect call.
        /// </summary>
        public GLAREDEF m_GlareDef;

        /// <summary>
        /// A glare preset holds a display name, which star row to use, an extra rotation in
        /// radians, and how far the star colours move from gray toward
        /// m_avChromaticAberrationColor. A factor above 1 extrapolates past those colours.
        /// </summary>
        public class GLAREDEF {
            public string m_szGlareName;
            public ESTARLIBTYPE m_eStarType;
            public float m_fStarInclination;
            public float m_fChromaticAberration;

            public GLAREDEF(string szGlareName, ESTARLIBTYPE eStarType, float fStarInclination, float fChromaticAberration) {
                m_szGlareName = szGlareName;
                m_eStarType = eStarType;
                m_fStarInclination = fStarInclination;
                m_fChromaticAberration = fChromaticAberration;
            }
        };
        /// <summary>
        /// Values are used directly as indexes into s_aLibGlareDef, so the order must match that
        /// table. GLT_USERDEF (-1) and NUM_GLARELIBTYPES (9) have no row and make setGlareDef throw
        /// IndexOutOfRangeException.
        /// </summary>
        public enum EGLARELIBTYPE {

            GLT_CAMERA = 0,  	    // Camera glare
            GLT_NATURAL,		      // Natural glare, no strong star effect
            GLT_CHEAPLENS,            // Cheap lens glare
            GLT_FILTER_CROSSSCREEN,	  // Cross screen filter glare, rotated 25 deg 
            GLT_FILTER_CROSSSCREEN_SPECTRAL,	  // Spectral cross filer glare, rotated 70 deg 
            GLT_FILTER_SNOWCROSS,		// Snow cross filter glare, rotate 10 deg 
            GLT_FILTER_SNOWCROSS_SPECTRAL,// Snow Cross filter glare, rotated 40 deg
            GLT_CINECAM_VERTICALSLITS,	// Cine camera vertical slits anamorphic lens flare
            GLT_CINECAM_HORIZONTALSLITS,// Cine camera horizontal slits
            NUM_GLARELIBTYPES,
            GLT_USERDEF = -1,

            GLT_DEFAULT = GLT_FILTER_CROSSSCREEN,
        }
        /// <summary>
        /// One row per EGLARELIBTYPE value, in the same order. Degrees are converted to radians
        /// once, during static initialisation.
        /// </summary>
        public static GLAREDEF[] s_aLibGlareDef = new GLAREDEF[]
	    {
		    new GLAREDEF("Camera", ESTARLIBTYPE.STLT_CROSS, cyviLix.clskMath.Deg2Rad(0.0f), 0.5f),
		    new GLAREDEF("Natural Bloom", ESTARLIBTYPE.STLT_DISABLE, cyviLix.clskMath.Deg2Rad(0.0f), 0.0f),
		    new GLAREDEF("Cheap Lens Camera", ESTARLIBTYPE.STLT_CROSS, cyviLix.clskMath.Deg2Rad(0.0f), 0.5f),
		    new GLAREDEF("Cross Screen Filter", ESTARLIBTYPE.STLT_CROSSFILTER, cyviLix.clskMath.Deg2Rad(25.0f), 0.5f),
		    new GLAREDEF("Spectral Cross Filter", ESTARLIBTYPE.STLT_CROSSFILTER, cyviLix.clskMath.Deg2Rad(70.0f), 1.5f),
		    new GLAREDEF("Snow Cross Filter", ESTARLIBTYPE.STLT_SNOWCROSS, cyviLix.clskMath.Deg2Rad(10.0f), 0.5f),
		    new GLAREDEF("Spectral Snow Cross", ESTARLIBTYPE.STLT_SNOWCROSS, cyviLix.clskMath.Deg2Rad(40.0f), 1.5f),
		    new GLAREDEF("Cine Camera Vertical Slits", ESTARLIBTYPE.STLT_VERTICAL, cyviLix.clskMath.Deg2Rad(90.0f), 0.5f),
		    new GLAREDEF("Cine Camera Horizontal Slits", ESTARLIBTYPE.STLT_VERTICAL, cyviLix.clskMath.Deg2Rad(0.0f), 0.5f),
	    };

        /// <summary>
        /// A star row holds the number of streaks, the blur passes per streak, a step-length scale,
        /// the base of the per-sample attenuation and a base rotation in radians.
        /// </summary>
        public class STARDEF {
            public string m_szStarName;
            public int m_nStarLines;
            public int m_nPasses;
            public float m_fSampleLength;
            public float m_fAttenuation;
            public float m_fInclination;
            public STARDEF(string szStarName, int nStarLines, int nPasses, float fSampleLength, float fAttenuation, float fInclination) {
                m_szStarName = szStarName;
                m_nStarLines = nStarLines;
                m_nPasses = nPasses;
                m_fSampleLength = fSampleLength;
                m_fAttenuation = fAttenuation;
                m_fInclination = fInclination;
            }
        };
        /// <summary>
        /// Values 0 to 4 index s_aLibStarDef. NUM_BASESTARLIBTYPES and NUM_STARLIBTYPES have no row
        /// in that table.
        /// </summary>
        public enum ESTARLIBTYPE {
            STLT_DISABLE = 0,	// No effect
            STLT_CROSS,		// Standard cross-section star
            STLT_CROSSFILTER,	// Standard cross-screen filter
            STLT_SNOWCROSS,		// FLARE_FILTER_SNOWCROSS
            STLT_VERTICAL,		// Vertical star

            NUM_BASESTARLIBTYPES,	// Number of base star library types

            NUM_STARLIBTYPES = 6,
        }
        /// <summary>
        /// Rows follow ESTARLIBTYPE order. The Disable row has zero lines, so renderPostEffect
        /// draws no star line for presets that use it.
        /// </summary>
        public static STARDEF[] s_aLibStarDef = new STARDEF[]
	    {
            new STARDEF("Disable", 0, 0, 0.0f, 0.0f, cyviLix.clskMath.Deg2Rad(0.0f)),
            new STARDEF("Cross", 4, 3, 1.0f,  0.85f, cyviLix.clskMath.Deg2Rad(0.0f)),
		    new STARDEF("CrossFilter", 4, 3, 1.0f, 0.95f, cyviLix.clskMath.Deg2Rad(0.0f)),
		    new STARDEF("snowCross", 6, 3, 1.0f, 0.96f, cyviLix.clskMath.Deg2Rad(20.0f)),
		    new STARDEF("Vertical", 2, 3, 1.0f, 0.96f, cyviLix.clskMath.Deg2Rad(0.0f)),
	    };

        /// <summary>
        /// Per-streak copy of the current star row, filled by setGlareDef. Only fInclination
        /// differs between entries.
        /// </summary>
        private class STARLINE {
            public int dwNumPasses;
            public float fSampleLength;
            public float fAttenuation;
            public float fInclination;

            public STARLINE() {
            }
        };

        /// <summary>
        /// Eight entries to match MAX_STARLINES. They stay null until setGlareDef runs, which the
        /// constructor does.
        /// </summary>
        private STARLINE[] m_pStarLine = new STARLINE[MAX_STARLINES];

        /// <summary>
        /// This initial row is replaced in the constructor by setGlareDef.
        /// </summary>
        public STARDEF m_starDef = s_aLibStarDef[(int)ESTARLIBTYPE.STLT_DISABLE];
        
        /// <summary>
        /// Passed to the bright-pass shader as g_fMiddleGray and uploaded again for the final
        /// composite.
        /// </summary>
        public float m_f32MiddleGrayKeyValue = 0.006f;
        /// <summary>
        /// Uploaded as g_fBloomScale just before the final composite. m_f32StarScale below is
        /// uploaded the same way as g_fStarScale.
        /// </summary>
        public float m_f32BloomScale = 0.28f;
        public float m_f32StarScale = 1.35f;

        /// <summary>
        /// Eight tint colours, one per star-line sample index, so the colour changes along a
        /// streak. renderPostEffect blends each one with gray 0.63 by the preset's chromatic
        /// aberration factor.
        /// </summary>
        private static Vector4[] m_avChromaticAberrationColor = new Vector4[] {
		    new Vector4(0.5f, 0.5f, 0.5f, 0.0f),
		    new Vector4(0.8f, 0.3f, 0.3f, 0.0f),
		    new Vector4(1.0f, 0.2f, 0.2f, 0.0f),
		    new Vector4(0.5f, 0.2f, 0.6f, 0.0f),
		    new Vector4(0.2f, 0.2f, 1.0f, 0.0f),
		    new Vector4(0.2f, 0.3f, 0.7f, 0.0f),
		    new Vector4(0.2f, 0.6f, 0.2f, 0.0f),
		    new Vector4(0.3f, 0.5f, 0.3f, 0.0f),
	    };
        
        /// <summary>
        /// Scratch arrays shared by every pass. Each helper overwrites only the entries it needs
        /// and uploads the whole array, so untouched entries still hold values from an earlier
        /// pass. Sixteen entries cover the 16 taps of the 4x4 downscale and the 15 bloom taps.
        /// </summary>
        private Vector4[] avSampleOffsets = new Vector4[MAX_SAMPLES];
        private Vector4[] avSampleWeights = new Vector4[MAX_SAMPLES];

        /// <summary>
        /// Current preset key. setGlareDef keeps it in step with m_GlareDef and m_starDef.
        /// </summary>
        public EGLARELIBTYPE m_eEGLARELIBTYPE = EGLARELIBTYPE.GLT_FILTER_CROSSSCREEN;
        
        //----------------

        public clsPostEffect() {
            // Registers this instance for RS() before anything else runs.
            tSingletonInstance = this;

            m_rcCamera = clsCamera.RS();
            // get singletons
            m_rcEffect = m_rcSys.cEffect;
            m_rcRender2d = cyviLix.clskRender2d.RS();
            m_rcSeqMgr   = clsSeqMgr.RS();

            // The back-buffer size is read once here. Targets sized from it are not rebuilt if the
            // preferred size changes later.
            int w = m_rcSys.cGraphics.PreferredBackBufferWidth;
            int h = m_rcSys.cGraphics.PreferredBackBufferHeight;

            m_s32RENDER_SIZE_W = w - 1;
            m_s32RENDER_SIZE_H = h - 1;
            m_s32BUFFER_SIZE_W = w;
            m_s32BUFFER_SIZE_H = h;

            for (int k = 0; k < NUM_STAR_TEXTURES; k++) {
                m_acStarTextures[k] = new cyviLix.clskRenderTarget(m_s32BUFFER_SIZE_W / 4, m_s32BUFFER_SIZE_H / 4, SurfaceFormat.Color, DepthFormat.None);
            }

            // Fills m_GlareDef, m_starDef and m_pStarLine. Without this call m_pStarLine would
            // hold nulls and the star loop in renderPostEffect would fail.
            setGlareDef(m_eEGLARELIBTYPE);
        }

        /// <summary>
        /// Returns the rainbow flag and the glare preset to the constructor's defaults. Render
        /// targets are kept.
        /// </summary>
        public void reinit() {
            m_bEnableRainbow = false;

            setGlareDef(EGLARELIBTYPE.GLT_FILTER_CROSSSCREEN);
        }

        public static clsPostEffect RS() {
            return tSingletonInstance;
        }

        /// <summary>
        /// Looks up both preset rows by index and rebuilds all eight star lines as new objects.
        /// Line angles are spread evenly: four lines give 0°, 90°, 180° and 270°, and snowCross
        /// with six lines gives 60° steps.
        /// </summary>
        public void setGlareDef(EGLARELIBTYPE eEGLARELIBTYPE) {
            m_eEGLARELIBTYPE = eEGLARELIBTYPE;
            m_GlareDef = s_aLibGlareDef[(int)m_eEGLARELIBTYPE];
            m_starDef = s_aLibStarDef[(int)m_GlareDef.m_eStarType];

            // For the Disable row, 360/0 is float infinity and throws no exception. Those lines
            // are never drawn, because the render loop runs m_nStarLines (zero) times.
            float fStarLineInc = cyviLix.clskMath.Deg2Rad(360.0f / m_starDef.m_nStarLines); ;
            // All eight slots are filled even when the row has fewer lines. Only the first
            // m_nStarLines entries are read when rendering.
            for (int k = 0; k < MAX_STARLINES; k++) {
                m_pStarLine[k] = new STARLINE();

                m_pStarLine[k].dwNumPasses = m_starDef.m_nPasses;
                m_pStarLine[k].fSampleLength = m_starDef.m_fSampleLength;
                m_pStarLine[k].fAttenuation = m_starDef.m_fAttenuation;
                m_pStarLine[k].fInclination = fStarLineInc * k;
            }
        }

        /// <summary>
        /// Fills 16 offsets on a 4x4 grid centred on the output pixel, at -1.5, -0.5, 0.5 and 1.5
        /// source texels on each axis. For a 1280-wide source the X unit is 1/1280. Only X and Y
        /// are written.
        /// </summary>
        private void GetSampleOffsets_DownScale4x4(int dwTexWidth, int dwTexHeight) {
            float tU = 1.0f / dwTexWidth;
            float tV = 1.0f / dwTexHeight;

            // Sample from the 16 surrounding points. Since bilinear 
            // filtering is being used, specify the sample points at 
            // the texel centers

            int index = 0;

            for (int y = 0; y < 4; y++) {
                for (int x = 0; x < 4; x++) {
                    avSampleOffsets[index].X = (x - 1.5f) * tU;
                    avSampleOffsets[index].Y = (y - 1.5f) * tV;

                    index++;
                }
            }
        }

        /// <summary>
        /// Returns exp(-(x²+y²)/(2ρ²)) divided by sqrt(2πρ²). With ρ = 1 the centre gives about
        /// 0.399 and (1,0) gives about 0.242.
        /// </summary>
        float GaussianDistribution(float x, float y, float rho) {
            float g = (float)Math.Exp(-(x * x + y * y) / (2 * rho * rho));
            g /= (float)Math.Sqrt(2 * cyviLix.clskMath.PI * rho * rho);

            return g;
        }

        /// <summary>
        /// Fills taps within the diamond |x|+|y| ≤ 2, in source texel units, with Gaussian weights
        /// for ρ = 1 copied into all four channels. x is the outer loop, so taps are stored column
        /// by column.
        /// </summary>
        private void GetSampleOffsets_GaussBlur5x5(int dwTexWidth, int dwTexHeight) {
            float tu = 1.0f / dwTexWidth;
            float tv = 1.0f / dwTexHeight;
            Vector4 vWhite = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

            int index = 0;
            float totalWeight = 0.0f;
            for (int x = -2; x <= 2; x++) {
                for (int y = -2; y <= 2; y++) {
                    // Skips points such as (2,1) and (2,2), leaving 1 + 4 + 8 = 13 taps.
                    if (Math.Abs(x) + Math.Abs(y) > 2)
                        continue;

                    avSampleOffsets[index].X = x * tu;
                    avSampleOffsets[index].Y = y * tv;
                    avSampleOffsets[index].Z = 0.0f;
                    avSampleOffsets[index].W = 0.0f;

                    avSampleWeights[index] = vWhite * GaussianDistribution(x, y, 1.0f);

                    // Only X is summed because all four channels carry the same weight.
                    totalWeight += avSampleWeights[index].X;

                    index++;
                }
            }

            // Normalize the weights, so that they add up to 1
            float weightScale = 1.0f / (totalWeight);
            for (int p = 0; p < index; p++) {
                avSampleWeights[p] *= weightScale;
            }
        }

        /// <summary>
        /// Four offsets at ±0.5 source texel on each axis, the centres of a 2x2 block. Only X and Y
        /// are written.
        /// </summary>
        private void GetSampleOffsets_DownScale2x2(int dwTexWidth, int dwTexHeight) {
            float tU = 1.0f / dwTexWidth;
            float tV = 1.0f / dwTexHeight;

            // Sample from the 4 surrounding points. Since bilinear filtering 
            // is being used, specify the sample points at the texel centers
            int index = 0;

            for (int y = 0; y < 2; y++) {
                for (int x = 0; x < 2; x++) {
                    avSampleOffsets[index].X = (x - 0.5f) * tU;
                    avSampleOffsets[index].Y = (y - 0.5f) * tV;

                    index++;
                }
            }
        }

        /// <summary>
        /// Builds a symmetric 15-tap line blur along fAngle. Entry 0 is the centre, entries 1–7
        /// step outward one source texel at a time, and entries 8–14 repeat them with negated
        /// offsets. With BloomTexture's deviation 3 and multiplier 2, the centre weight is about
        /// 0.266 and tap 7 about 0.017.
        /// </summary>
        private void GetSampleOffsets_Bloom(
            int dwTextureWidth, int dwTextureHeight,
            float fAngle, float fDeviation, float fMultiplier) {
            // Angle 0 steps 1/width in X only. π/2 steps 1/height in Y, leaving only a float
            // rounding residue of the cosine in X.
            float tu = (float)Math.Cos(fAngle) / dwTextureWidth;
            float tv = (float)Math.Sin(fAngle) / dwTextureHeight;

            float weight = fMultiplier * GaussianDistribution(0.0f, 0.0f, fDeviation);
            avSampleWeights[0].X = avSampleWeights[0].Y = avSampleWeights[0].Z = weight;
            avSampleWeights[0].W = 1.0f;
            avSampleOffsets[0].X = 0.0f;
            avSampleOffsets[0].Y = 0.0f;
            avSampleOffsets[0].Z = 0.0f;
            avSampleOffsets[0].W = 0.0f;

            for (int i = 1; i < 8; i++) {
                weight = fMultiplier * GaussianDistribution((float)i, 0.0f, fDeviation);
                avSampleWeights[i].X = avSampleWeights[i].Y = avSampleWeights[i].Z = weight;
                avSampleWeights[i].W = 1.0f;

                avSampleOffsets[i].X = i * tu;
                avSampleOffsets[i].Y = i * tv;
                avSampleOffsets[i].Z = 0.0f;
                avSampleOffsets[i].W = 0.0f;
            }

            for (int i = 8; i < 15; i++) {
                avSampleWeights[i] = avSampleWeights[i - 7];
                avSampleOffsets[i] = -avSampleOffsets[i - 7];
            }
        }

        /// <summary>
        /// Every pass helper keeps the same order: bind the destination, compute offsets from the
        /// source size, choose the technique, upload parameters, bind the source to gTexture0, draw
        /// one quad and unbind. Unbinding early or skipping it would send later draws to the wrong
        /// target.
        /// </summary>
        private void Downsample4x4Texture(
               cyviLix.clskRenderTarget rcSrcTexture, cyviLix.clskRenderTarget rcDstTexture) {
            rcDstTexture.setRenderTarget(false);

            GetSampleOffsets_DownScale4x4(rcSrcTexture.s32w, rcSrcTexture.s32h);

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_DownScale4x4PS"];
            m_rcSys.cEffect.Parameters["g_avSampleOffsets"].SetValue(avSampleOffsets);

            // Point clamping on slots 0 and 1 replaces, for this pass, the linear states set at
            // the start of renderPostEffect.
            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            m_rcGraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(rcSrcTexture.getTexture);
            m_rcRender2d.dataAll(0, 0, m_s32RENDER_SIZE_W, m_s32RENDER_SIZE_H, m_rcSys.cEffect);

            rcDstTexture.resetRenderTarget();
        }
        
        /// <summary>
        /// Uses the 13-tap 5x5 Gaussian set measured in the source's texels, plus the middle-gray
        /// key passed by the caller.
        /// </summary>
        private void BrightPassFilterTexture(
                       cyviLix.clskRenderTarget rcSrcTexture,
                       float fMiddleGrayKeyValue,
                       cyviLix.clskRenderTarget rcDstTexture) {
            rcDstTexture.setRenderTarget(false);

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_BrightPassFilterPS"];

            GetSampleOffsets_GaussBlur5x5(rcSrcTexture.s32w, rcSrcTexture.s32h);
            m_rcSys.cEffect.Parameters["g_avSampleOffsets"].SetValue(avSampleOffsets);
            m_rcSys.cEffect.Parameters["g_avSampleWeights"].SetValue(avSampleWeights);
            m_rcSys.cEffect.Parameters["g_fMiddleGray"].SetValue(fMiddleGrayKeyValue);

            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(rcSrcTexture.getTexture);
            m_rcRender2d.dataAll(0, 0, m_s32RENDER_SIZE_W, m_s32RENDER_SIZE_H, m_rcSys.cEffect);

            rcDstTexture.resetRenderTarget();
        }

        /// <summary>
        /// Same 13-tap set as the bright pass but with no key value. It blurs both the bright-pass
        /// output and the bloom source.
        /// </summary>
        private void GaussBlur5x5Texture(
                       cyviLix.clskRenderTarget rcSrcTexture, cyviLix.clskRenderTarget rcDstTexture) {
            rcDstTexture.setRenderTarget(false);

            GetSampleOffsets_GaussBlur5x5(rcSrcTexture.s32w, rcSrcTexture.s32h);

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_GaussBlur5x5PS"];
            m_rcSys.cEffect.Parameters["g_avSampleOffsets"].SetValue(avSampleOffsets);
            m_rcSys.cEffect.Parameters["g_avSampleWeights"].SetValue(avSampleWeights);

            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(rcSrcTexture.getTexture);
            m_rcRender2d.dataAll(0, 0, m_s32RENDER_SIZE_W, m_s32RENDER_SIZE_H, m_rcSys.cEffect);

            rcDstTexture.resetRenderTarget();
        }

        /// <summary>
        /// Computes the four 2x2 offsets from the source size, for example 322x362, and draws the
        /// result into the smaller destination, which is 160x90 here.
        /// </summary>
        private void Downsample2x2Texture(
                       cyviLix.clskRenderTarget rcSrcTexture, cyviLix.clskRenderTarget rcDstTexture) {
            rcDstTexture.setRenderTarget(false);

            GetSampleOffsets_DownScale2x2(rcSrcTexture.s32w, rcSrcTexture.s32h);

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_GaussBlur5x5PS"];
            m_rcSys.cEffect.Parameters["g_avSampleOffsets"].SetValue(avSampleOffsets);
            // The four taps are averaged; the blur's other taps weigh nothing.
            for (int i = 0; i < avSampleWeights.Length; i++) {
                avSampleWeights[i] = (i < 4) ? new Vector4(0.25f) : Vector4.Zero;
            }
            m_rcSys.cEffect.Parameters["g_avSampleWeights"].SetValue(avSampleWeights);

            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(rcSrcTexture.getTexture);
            m_rcRender2d.dataAll(0, 0, m_s32RENDER_SIZE_W, m_s32RENDER_SIZE_H, m_rcSys.cEffect);

            rcDstTexture.resetRenderTarget();
        }

        /// <summary>
        /// Runs one direction of the two-pass bloom. bBloomAcrossWidth true gives angle 0
        /// (horizontal) and false gives π/2 (vertical). Deviation 3 and multiplier 2 are fixed.
        /// </summary>
        private void BloomTexture(
                       cyviLix.clskRenderTarget rcSrcTexture, bool bBloomAcrossWidth,
                       cyviLix.clskRenderTarget rcDstTexture) {
            float fBloomDeviation = 3.0f;
            float fBloomMultiplier = 2.0f;

            rcDstTexture.setRenderTarget(false);

            if (bBloomAcrossWidth) {
                GetSampleOffsets_Bloom(rcSrcTexture.s32w, rcSrcTexture.s32h, 0 * cyviLix.clskMath.PI_DIV2, fBloomDeviation, fBloomMultiplier);
            } else {
                GetSampleOffsets_Bloom(rcSrcTexture.s32w, rcSrcTexture.s32h, 1 * cyviLix.clskMath.PI_DIV2, fBloomDeviation, fBloomMultiplier);
            }

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_BloomPS"];
            m_rcSys.cEffect.Parameters["g_avSampleOffsets"].SetValue(avSampleOffsets);
            m_rcSys.cEffect.Parameters["g_avSampleWeights"].SetValue(avSampleWeights);

            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(rcSrcTexture.getTexture);
            m_rcRender2d.dataAll(0, 0, m_s32RENDER_SIZE_W, m_s32RENDER_SIZE_H, m_rcSys.cEffect);

            rcDstTexture.resetRenderTarget();
        }
        
        /// <summary>
        /// Tap i sits i steps along (fStepU, fStepV). Its weight is colour[an + i] ×
        /// fAttenuation^(fAttnPowScale·i) × (pass + 1) × 0.5, so passes 0, 1 and 2 are scaled by
        /// 0.5, 1.0 and 1.5. dwNumSamples may not exceed 16, and an + dwNumSamples may not exceed
        /// the 24 colour entries.
        /// </summary>
        private void RenderStarLine(
            cyviLix.clskRenderTarget rcSrcTexture, int dwNumSamples, float fAttenuation, float fAttnPowScale,
            int an, int pass, float fStepU, float fStepV, cyviLix.clskRenderTarget rcDstTexture) {
            rcDstTexture.setRenderTarget(false);

            for (int i = 0; i < dwNumSamples; i++) {
                // Example with attenuation 0.95 and a first-pass scale of about 0.233: tap 7 has
                // exponent 1.63 and factor about 0.92. On the third pass the scale is 64 times
                // larger and the same tap drops to about 0.005.
                float fLum = (float)Math.Pow(fAttenuation, fAttnPowScale * i);
                avSampleWeights[i] = s_aaColor[an + i] * fLum * (pass + 1.0f) * 0.5f;

                avSampleOffsets[i].X = fStepU * i;
                avSampleOffsets[i].Y = fStepV * i;

                // A tap reaching 0.9 of the texture on either axis is moved to the centre with
                // zero weight, so it adds nothing. For a vertical line on the 362-row star source,
                // the third pass steps 64/362: tap 5 at 0.884 stays and tap 6 at 1.06 is dropped.
                if (Math.Abs(avSampleOffsets[i].X) >= 0.9f || Math.Abs(avSampleOffsets[i].Y) >= 0.9f) {
                    avSampleOffsets[i].X = 0.0f;
                    avSampleOffsets[i].Y = 0.0f;
                    avSampleWeights[i] *= 0.0f;
                }
            }

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_StarPS"];
            m_rcSys.cEffect.Parameters["g_avSampleOffsets"].SetValue(avSampleOffsets);
            m_rcSys.cEffect.Parameters["g_avSampleWeights"].SetValue(avSampleWeights);

            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(rcSrcTexture.getTexture);
            m_rcRender2d.dataAll(0, 0, m_s32RENDER_SIZE_W, m_s32RENDER_SIZE_H, m_rcSys.cEffect);

            rcDstTexture.resetRenderTarget();
        }

        /// <summary>
        /// Binds star slots 4–11 to gTexture0–7, sets each of the first dwNumSrcTextures weights
        /// to 1/dwNumSrcTextures, for example 0.25 each for four lines, and the others to zero.
        /// technique_MergeTextures_4PS, or technique_MergeTextures_8PS for more than four lines,
        /// then combines them into the destination. With zero lines the destination is black.
        /// </summary>
        private void MergeTextures(cyviLix.clskRenderTarget rcSrcTexture, int dwNumSrcTextures, cyviLix.clskRenderTarget rcDstTexture) {
            rcDstTexture.setRenderTarget(false);
           
            Vector4 vWhite = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(m_acStarTextures[4].getTexture);
            m_rcSys.cEffect.Parameters["gTexture1"].SetValue(m_acStarTextures[5].getTexture);
            m_rcSys.cEffect.Parameters["gTexture2"].SetValue(m_acStarTextures[6].getTexture);
            m_rcSys.cEffect.Parameters["gTexture3"].SetValue(m_acStarTextures[7].getTexture);
            m_rcSys.cEffect.Parameters["gTexture4"].SetValue(m_acStarTextures[8].getTexture);
            m_rcSys.cEffect.Parameters["gTexture5"].SetValue(m_acStarTextures[9].getTexture);
            m_rcSys.cEffect.Parameters["gTexture6"].SetValue(m_acStarTextures[10].getTexture);
            m_rcSys.cEffect.Parameters["gTexture7"].SetValue(m_acStarTextures[11].getTexture);


            for (int i = 0; i < MAX_STARLINES; i++) {
                m_rcGraphicsDevice.SamplerStates[i] = SamplerState.PointClamp;
                avSampleWeights[i] = (i < dwNumSrcTextures) ? vWhite * 1.0f / dwNumSrcTextures : Vector4.Zero;
            }

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques[(dwNumSrcTextures <= 4) ? "technique_MergeTextures_4PS" : "technique_MergeTextures_8PS"];
            m_rcSys.cEffect.Parameters["g_avSampleWeights"].SetValue(avSampleWeights);

            m_rcRender2d.dataAll(0, 0, m_s32RENDER_SIZE_W, m_s32RENDER_SIZE_H, m_rcSys.cEffect);

            rcDstTexture.resetRenderTarget();
        }

        /// <summary>
        /// Draws a four-vertex triangle strip (two triangles) at depth -0.1, carrying the same UV
        /// in both texture coordinate sets. In mirror mode the U values of the left and right
        /// corners are swapped, which flips the image horizontally while V is unchanged.
        /// </summary>
        public void dataAll_tex2(int s32xI, int s32yI, int s32wI, int s32hI, Effect rcEffect) {
            m_rcRender2d.setMatrix();

            if (!m_rcSeqMgr.bMirrorMode) {
                VertexPositionTexture2[] pData = new VertexPositionTexture2[4] {
                    new VertexPositionTexture2(new Vector3(s32xI, s32yI, -0.1f),
                        new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f)),
                    new VertexPositionTexture2(new Vector3(s32xI + s32wI, s32yI, -0.1f),
                        new Vector2(1.0f, 0.0f), new Vector2(1.0f, 0.0f)),
                    new VertexPositionTexture2(new Vector3(s32xI, s32yI + s32hI, -0.1f),
                        new Vector2(0.0f, 1.0f), new Vector2(0.0f, 1.0f)),
                    new VertexPositionTexture2(new Vector3(s32xI + s32wI, s32yI + s32hI, -0.1f),
                        new Vector2(1.0f, 1.0f), new Vector2(1.0f, 1.0f))
                };
                m_rcRender2d.data<VertexPositionTexture2>(PrimitiveType.TriangleStrip, pData, 2, rcEffect);
            } else {
                VertexPositionTexture2[] pData = new VertexPositionTexture2[4] {
                    new VertexPositionTexture2(new Vector3(s32xI, s32yI, -0.1f),
                        new Vector2(1.0f, 0.0f), new Vector2(1.0f, 0.0f)),
                    new VertexPositionTexture2(new Vector3(s32xI + s32wI, s32yI, -0.1f),
                        new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f)),
                    new VertexPositionTexture2(new Vector3(s32xI, s32yI + s32hI, -0.1f),
                        new Vector2(1.0f, 1.0f), new Vector2(1.0f, 1.0f)),
                    new VertexPositionTexture2(new Vector3(s32xI + s32wI, s32yI + s32hI, -0.1f),
                        new Vector2(0.0f, 1.0f), new Vector2(0.0f, 1.0f))
                };
                m_rcRender2d.data<VertexPositionTexture2>(PrimitiveType.TriangleStrip, pData, 2, rcEffect);
            }
        }

        /// <summary>
        /// Draws the scene through technique_Invincible into m_cRainbowTexture. It then points
        /// m_rcSceneRT at that result, so the 4x4 downscale and the final composite both start from
        /// the tinted frame.
        /// </summary>
        private void renderRainbowPostEffect() {
            m_cRainbowTexture.setRenderTarget(false);

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_Invincible"];
            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(m_cSceneTexture.getTexture);
            m_rcRender2d.dataAll(0, 0, m_s32RENDER_SIZE_W, m_s32RENDER_SIZE_H, m_rcSys.cEffect);
            
            m_cRainbowTexture.resetRenderTarget();

            m_rcSceneRT = m_cRainbowTexture;
        }

        public void renderPostEffect() {
            // Closes the set/reset pair on m_cSceneTexture, so the scene must already be drawn
            // into it when this is called.
            m_cSceneTexture.resetRenderTarget();

            // Reset on every call, so a rainbow frame does not carry over once the flag is
            // cleared.
            m_rcSceneRT = m_cSceneTexture;

            ////////////////////////////////////////////////////////////////////////////////////////////////////

            // gWorld
            m_rcSys.cEffect.Parameters["g_mWorld"].SetValue(Matrix.Identity);
            // gWorldViewProjection
            m_rcSys.cEffect.Parameters["g_mWorldViewProjection"].SetValue(m_rcCamera.sOrthoMtx);

            if (m_bEnableRainbow)
            {
                renderRainbowPostEffect();
            }
            

            // Linear clamping on slots 0–2 serves as the baseline. Most passes then switch slot 0,
            // and sometimes slot 1, to point clamping.
            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            m_rcGraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;
            m_rcGraphicsDevice.SamplerStates[2] = SamplerState.LinearClamp;

            // Create a 1:4 scaled version of the scene
            Downsample4x4Texture(
                        m_rcSceneRT,
                        m_cRenderTrget_HDR);

            // Extract the bright parts of the scene
            BrightPassFilterTexture(m_cRenderTrget_HDR, m_f32MiddleGrayKeyValue, m_cBrightPassTexture);

            /*//////////////////////////////////////////////////////////////////////////////////////////////////*/
            
            GaussBlur5x5Texture(m_cBrightPassTexture, m_cStarSourceTexture);

            // With a 1280x720 scene the chain runs 320x180 after the 4x4 downscale, 322x362 for
            // the bright pass and its blur, and 160x90 from here on for the bloom.
            Downsample2x2Texture(m_cStarSourceTexture, m_cBloomSourceTexture);

            /*<Bloom Effect>//////////////////////////////////////////////////////////////////////////////////////////////*/
            // Blur the small scale version horizontally and vertically 
            GaussBlur5x5Texture(m_cBloomSourceTexture, m_cBloomTexture0);

            // Horizontally blur the bloom scaled version by an exponentially decaying offset scheme
            BloomTexture(m_cBloomTexture0, true, m_cBloomTexture1);

            // Vertically blur the bloom scaled version by an exponentially decaying offset scheme
            BloomTexture(m_cBloomTexture1, false, m_cBloomTexture0);

            /*<Star Effect>//////////////////////////////////////////////////////////////////////////////////////////////*/
            float fAttnAngle = (float)Math.Atan(cyviLix.clskMath.PI_DIV8);

            Vector4 XMDefalutCol = new Vector4(0.63f, 0.63f, 0.63f, 0.0f);
            // Fills s_aaColor so that entry ps × 8 + i first moves aberration colour i toward gray
            // 0.63 by (ps + 1) / MAX_PASSES, so each later pass is grayer, then blends gray toward
            // that colour by the preset's factor (the spectral presets' 1.5 extrapolates past it).
            for (int ps = 0; ps < MAX_PASSES; ps++) {
                float fLerpK = (float)(ps + 1) / (float)MAX_PASSES;

                for (int i = 0; i < NUM_SAMPLES; i++) {
                    Vector4 XMCol = m_avChromaticAberrationColor[i];
                    XMCol = Vector4.Lerp(XMCol, XMDefalutCol, fLerpK);
                    Vector4.Lerp(ref XMDefalutCol, ref XMCol, m_GlareDef.m_fChromaticAberration, out s_aaColor[ps * NUM_SAMPLES + i]);
                }
            }

            // The base rotation adds the preset tilt, the star row tilt and one degree per unit of
            // m_rcSys.f32GameCnt, so the star turns as that counter advances.
            float f32Inclination = m_GlareDef.m_fStarInclination + m_starDef.m_fInclination + cyviLix.clskMath.Deg2Rad(m_rcSys.f32GameCnt);

            for (int i = 0; i < m_starDef.m_nStarLines; i++) {
                STARLINE sStarLine = m_pStarLine[i];

                cyviLix.clskRenderTarget pSrcTexture = m_cStarSourceTexture;
                // SampleLengths
                float f32LineInclination = f32Inclination + sStarLine.fInclination;
                // Sine goes to U over the width and cosine to V over the height, so angle 0 steps
                // only along V. That is one texel per sample, 1/362, on the 322x362 star source.
                float SinStep = ((float)Math.Sin(f32LineInclination) / m_cStarSourceTexture.s32w) * sStarLine.fSampleLength;
                float CosStep = ((float)Math.Cos(f32LineInclination) / m_cStarSourceTexture.s32h) * sStarLine.fSampleLength;
                // Exponent per sample, scaled to the star source size: (atan(π/8) + 0.1) × 280 /
                // (322 + 362) × 1.2 ≈ 0.233.
                float fAttnPowScale = (fAttnAngle + 0.1f) * (1.0f * 280.0f) / ((m_cStarSourceTexture.s32w) + (m_cStarSourceTexture.s32h)) * 1.2f;
                int acST = 1;

                for (int pass = 0; pass < sStarLine.dwNumPasses; pass++) {
                    cyviLix.clskRenderTarget pDstTexture;
                    // The last pass writes the line's own slot, 4 + i. Earlier passes alternate
                    // between slots 1 and 2.
                    if (pass == (sStarLine.dwNumPasses - 1)) {
                        pDstTexture = m_acStarTextures[i + 1 + MAX_PASSES];
                    } else {
                        pDstTexture = m_acStarTextures[acST];
                    }
                    // an counts down, so with three passes the first pass reads colour row 2 and
                    // the last pass reads row 0.
                    RenderStarLine(pSrcTexture, NUM_SAMPLES, sStarLine.fAttenuation, fAttnPowScale, ((sStarLine.dwNumPasses - 1) - pass) * NUM_SAMPLES, pass, SinStep, CosStep, pDstTexture);
                    // Step and exponent grow eightfold each pass. With three passes the steps are
                    // 1, 8 and 64 texels, and each pass stretches the previous pass's result.
                    SinStep *= NUM_SAMPLES;
                    CosStep *= NUM_SAMPLES;
                    fAttnPowScale *= NUM_SAMPLES;
                    
                    // For three passes the sources and targets run star source → 1, then 1 → 2,
                    // then 2 → 4 + i.
                    pSrcTexture = m_acStarTextures[acST];//the " acST cycle " only applies to temp RenderTarget
                    if (++acST > 2)
                        acST = 1;
                }
            }
            // Combines the finished lines into slot 0, which the final pass samples as gTexture2.
            MergeTextures(m_acStarTextures[1 + MAX_PASSES], m_starDef.m_nStarLines, m_acStarTextures[0]);

            /*<Mix Effect>////////////////////////////////////////////////////////////////////////////////////////////*/
            m_rcSys.cEffect.Parameters["g_fMiddleGray"].SetValue(m_f32MiddleGrayKeyValue);
            // These values, together with the middle-gray key above, feed
            // technique_FinalScenePassPS.
            m_rcSys.cEffect.Parameters["g_fBloomScale"].SetValue(m_f32BloomScale);
            m_rcSys.cEffect.Parameters["g_fStarScale"].SetValue(m_f32StarScale);

            // The scene is point-sampled on slot 0, while the smaller bloom and star textures use
            // linear sampling on slots 1 and 2 and are stretched over the full quad.
            m_rcSys.cEffect.Parameters["gTexture1"].SetValue(m_cBloomTexture0.getTexture);
            m_rcSys.cEffect.Parameters["gTexture2"].SetValue(m_acStarTextures[0].getTexture);
            m_rcGraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            m_rcGraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;
            m_rcGraphicsDevice.SamplerStates[2] = SamplerState.LinearClamp;

            // NonPremultiplied blending is switched on for the composite and is still set when
            // this method returns.
            m_rcGraphicsDevice.BlendState = BlendState.NonPremultiplied;

            m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_FinalScenePassPS"];

            m_rcSys.cEffect.Parameters["gTexture0"].SetValue(m_rcSceneRT.getTexture);
            
            // Drawn at the full buffer size (render size + 1) through dataAll_tex2, so only this
            // final quad follows mirror mode.
            dataAll_tex2(0, 0, m_s32RENDER_SIZE_W + 1, m_s32RENDER_SIZE_H + 1, m_rcSys.cEffect);

            // Switches the shared effect back to technique_PNC, so later draws with it do not run
            // the composite shader.
            m_rcEffect.CurrentTechnique = m_rcEffect.Techniques["technique_PNC"];
        }

        /// <summary>
        /// The target the frame must be drawn into before renderPostEffect is called. It is the
        /// same object on every call.
        /// </summary>
        public cyviLix.clskRenderTarget cSceneTexture
        {
            get
            {
                return m_cSceneTexture;
            }
        }
        /// <summary>
        /// Takes effect on the next renderPostEffect call. reinit sets it back to false.
        /// </summary>
        public bool bEnableRainbow
        {
            get
            {
                return m_bEnableRainbow;
            }
            set
            {
                m_bEnableRainbow = value;
            }
        }


    }
}
