/*
 * Keeps the world singleton: the play rectangle that entities read, lighting values on the shared
 * effect, and a large sky quad whose colour slowly cycles through a palette. The constructor
 * registers the instance and sets the lighting. setup must then be called once the editor manager
 * and player singletons exist, since render and the sky timer use them. Each frame, render moves
 * the sky colour on, sends the eye position and draws the map chips. renderSky draws the
 * scrolling, pulsing sky with depth testing off, using the colour render last worked out.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using cyviLix;

namespace aVoxelAct
{
public class clsWorld : clskLikeTask
{
    /// <summary>
    /// Seconds spent blending into each palette entry. With nine entries, one full sky cycle takes
    /// 9 × 20 = 180 seconds.
    /// </summary>
    const float m_of32RealTimeChangeSec = 20.0f;

    /// <summary>
    /// The sky quad is 1024 × 100 = 102400 units wide and high, centred on the origin at half size
    /// 51200.
    /// </summary>
    const float SKY_SIZE_W = 1024.0f * 100.0f;
    const float SKY_SIZE_H = 1024.0f * 100.0f;
    const float SKY_SIZE_W_O = SKY_SIZE_W * 0.5f;
    const float SKY_SIZE_H_O = SKY_SIZE_H * 0.5f;
    const float SKY_POS_Z = -500.0f;
    /// <summary>
    /// UVs run to 50, so with wrap sampling the sky texture repeats 50 times across the quad.
    /// </summary>
    const float SKY_UV = 50.0f;

    static clsWorld tSingletonInstance;

    Rectangle m_sWorldRect;
    int m_s32WorldRectWidthHalf, m_s32WorldRectHeightHalf;

    clsGame1 m_rcGame1;

    clskRender3d m_rcRender3d;

    Effect m_rcEffect;

    clsCamera m_rcCamera;

    clsWorldEditorMgr m_rcWorldEditorMgr;

    clsPlayer m_rcPlayer;

    int m_s32RealTimeNo = 0;

    /// <summary>
    /// Sky colours visited in turn. Equal neighbours hold a colour, so the first four white entries
    /// keep the sky white for about 80 seconds before it moves to red, grey and orange.
    /// </summary>
    readonly Color[] m_asColor_sky = new Color[]
    {
        new Color(1f  , 1f  , 1f  , 1f),
        new Color(1f  , 1f  , 1f  , 1f),
        new Color(1f  , 1f  , 1f  , 1f),
        new Color(1f  , 1f  , 1f  , 1f),
        new Color(1f  , 0.1f, 0.1f, 1f),
        new Color(1f  , 0.1f, 0.1f, 1f),
        new Color(0.25f, 0.25f, 0.25f, 1f),
        new Color(1f, 0.6f, 0f, 1f),
        new Color(1f, 0.6f, 0f, 1f),
    };

    Color m_sColor_sky = Color.White;  //晴れた時の空の色
    Color m_sColor_sky_start = Color.White;

    /// <summary>
    /// Starts far past 20 seconds, so the first updateRealTime rolls over at once, making white the
    /// start colour and entry 1 the first target.
    /// </summary>
    float m_f32RealTime = 1000000.0f;

    //空
    Vector3 m_sPos_sky = new Vector3(0, 0, 0);   //0m,0mにいる
    VertexPositionColorTexture[] m_sVertices_sky = new VertexPositionColorTexture[]
    {   
        //    本体
        new VertexPositionColorTexture(new Vector3(-SKY_SIZE_W_O, SKY_SIZE_H_O, SKY_POS_Z), Color.White, new Vector2(0, 0)),
        new VertexPositionColorTexture(new Vector3( SKY_SIZE_W_O, SKY_SIZE_H_O, SKY_POS_Z), Color.White, new Vector2(SKY_UV, 0)),
        new VertexPositionColorTexture(new Vector3(-SKY_SIZE_W_O, -SKY_SIZE_H_O, SKY_POS_Z), Color.White, new Vector2(0, SKY_UV)),
        new VertexPositionColorTexture(new Vector3( SKY_SIZE_W_O, -SKY_SIZE_H_O, SKY_POS_Z), Color.White, new Vector2(SKY_UV, SKY_UV))
    };

    //--------------------------  Sprite全般
    Vector4 m_sMaterialAmbientColor4 = new Vector4(0.4f, 0.4f, 0.4f, 1); // Material's ambient color
    Vector3 m_sLightDir3 = new Vector3(0, 0.0f, 1);        // Light's direction in world space
    Vector4 m_sLightDiffuseColor4 = new Vector4(1f, 1f, 1f, 1);    // Light's diffuse color
    //--------------------------------------------

    public clsWorld()
    {
        tSingletonInstance = this;

        m_rcGame1 = clsGame1.RS();

        // Virtual and called before the render, effect and camera fields are set, so an override
        // must not use them.
        loadContent();

        m_rcRender3d = clskRender3d.RS();

        m_rcEffect = m_rcSys.cEffect;    //...V_3dでごり押し.

        m_rcCamera = clsCamera.RS();

        //場外はとりあえずハコで.
        m_sWorldRect.X = 0;
        m_sWorldRect.Y = 0;
        // The halves come from the rectangle's current size by right shift, so they must be worked
        // out again if the size changes.
        m_s32WorldRectWidthHalf  = m_sWorldRect.Width >> 1;
        m_s32WorldRectHeightHalf = m_sWorldRect.Height >> 1;
        
        //--------------------------  Sprite全般
        m_rcEffect.Parameters["gMaterialAmbientColor4"].SetValue(m_sMaterialAmbientColor4);
        // Normalize the light's direction
        m_sLightDir3.Normalize();
        m_rcEffect.Parameters["gLightDir3"].SetValue(m_sLightDir3);
        m_rcEffect.Parameters["gLightDiffuseColor4"].SetValue(m_sLightDiffuseColor4);
        //--------------------------------------------

        return;
    }

    protected virtual void loadContent()
    {
    }
    
    /// <summary>
    /// Must run before render, which uses the editor manager and the player through these fields.
    /// </summary>
    public void setup()
    {
        m_rcWorldEditorMgr = clsWorldEditorMgr.RS();

        m_rcPlayer = clsPlayer.RS();
    }

    private void updateRealTime()
    {
        // While the player's rainbow time is above zero, the sky is held at the first palette
        // colour and the cycle timer does not move.
        if (0.0f < m_rcPlayer.f32RainbowSec) {
            m_sColor_sky = m_asColor_sky[0];
            return;
        }

        m_f32RealTime += m_rcSys.f32ElapsedSec_update;  //20秒でRealTimeどうぞ.

        // The blend weight is elapsed seconds divided by 20, going from 0 at a switch to 1 when it
        // reaches the target entry.
        clskMath.LinearIpoColor3( ref m_sColor_sky, ref m_sColor_sky_start, ref m_asColor_sky[m_s32RealTimeNo], m_f32RealTime * (1.0f / m_of32RealTimeChangeSec));

        // On rollover the colour just reached becomes the next start, and the index wraps after
        // the ninth entry back to 0.
        if (m_of32RealTimeChangeSec < m_f32RealTime) {
            m_f32RealTime = 0.0f;
            m_sColor_sky_start = m_asColor_sky[m_s32RealTimeNo];
            if (m_asColor_sky.Length <= ++m_s32RealTimeNo)
            {
                m_s32RealTimeNo = 0;
            }
        }

        return;
    }

    /// <summary>
    /// Only the eye position changes per frame; the other lighting values are set once in the
    /// constructor.
    /// </summary>
    public void updateLight()
    {
        //--------------------------  Sprite全般
        m_rcEffect.Parameters["gEyePosition"].SetValue(m_rcCamera.sPositionVec);
        //--------------------------------------------

        return;
    }


    /// <summary>
    /// The sky timer moves on here, once per render call, using the update's elapsed seconds.
    /// </summary>
    public void render()
    {
        //back--forward 形式

        updateRealTime();

        updateLight();

        m_rcWorldEditorMgr.renderMapChip();

    }

    public void renderSky()
    {
        //ステンシルバッファのテストをしない
        m_rcGraphicsDevice.DepthStencilState = DepthStencilState.None;
        // Wrap addressing is needed because the UVs and the scrolled texture matrix go well past
        // 1.
        m_rcGraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

        //赤外線、UV雲を上に流す.
        float f32Scale =
            ((float)Math.Sin((m_rcSys.f32GameCnt * 0.001f)) * 0.2f) + 1.0f;
        Matrix sScaleMtx = Matrix.CreateScale(f32Scale);

        m_rcSys.cEffect.CurrentTechnique = m_rcEffect.Techniques["technique_Indirect"];
        m_rcSys.cEffect.Parameters["gTexture0"].SetValue(m_rcGame1.cTextures[(int)clsGame1.enmAlwaysTex.TX___SKY00]);
        m_rcSys.cEffect.Parameters["gTexture1"].SetValue(m_rcGame1.cTextures[(int)clsGame1.enmAlwaysTex.TX___INDIRECT00]);
        m_rcEffect.Parameters["g_mWorldViewProjection"].SetValue(sScaleMtx * m_rcCamera.m_sViewPersMtx);
        m_rcEffect.Parameters["g_fIndirectForce"].SetValue(0.005f);
        // The second texture's matrix scales UVs by 10 and then moves them with the game count,
        // scrolling at different rates in X and Y.
        m_sPos_sky.X = m_rcSys.f32GameCnt * 0.0002f;
        m_sPos_sky.Y = m_rcSys.f32GameCnt * 0.0005f;
        Matrix sScaleMtx_sky = Matrix.CreateScale(10f) *
            Matrix.CreateTranslation(m_sPos_sky);
        m_rcEffect.Parameters["g_mTex1Mtx"].SetValue(sScaleMtx_sky);

        // All four corners take the sky colour from the last render, so the colour is one frame
        // behind if renderSky runs first.
        m_sVertices_sky[0].Color = m_sVertices_sky[1].Color = m_sVertices_sky[2].Color = m_sVertices_sky[3].Color = m_sColor_sky;

        m_rcRender3d.setMatrix();
        m_rcRender3d.setTexture();

        // Four strip vertices make the two triangles of the quad.
        m_rcRender3d.data<VertexPositionColorTexture>(
                PrimitiveType.TriangleStrip, m_sVertices_sky, //頂点、Index情報
                2, //プリミティブ数
                m_rcEffect);

        // Depth state is set back to Default whatever it was before this call.
        m_rcGraphicsDevice.DepthStencilState = DepthStencilState.Default;

        return;
    }

    public static clsWorld RS()
    {
        clskMisc.SUPER_ASSERT(null != tSingletonInstance, 0x69854784, "... not exsit Singleton");
        return tSingletonInstance;
    }

    public Rectangle sWorldRect
    {
        get { return m_sWorldRect; }
    }

    public int s32Width
    {
        get { return m_sWorldRect.Width; }
    }

    public int s32Height
    {
        get { return m_sWorldRect.Height; }
    }

    public int s32WidthHalf
    {
        get { return m_s32WorldRectWidthHalf; }
    }

    public int s32HeightHalf
    {
        get { return m_s32WorldRectHeightHalf; }
    }


    /// <summary>
    /// Setting this moves the blend: 0 starts the current fade again, and a value over 20 forces a
    /// switch to the next entry on the next render.
    /// </summary>
    public float f32RealTime { get => m_f32RealTime; set => m_f32RealTime = value; }
    public Color sColor_sky { get => m_sColor_sky; }
}

}
