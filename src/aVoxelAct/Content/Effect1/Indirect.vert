// Sky and HUD corners (VertexPositionColorTexture): passes the colour and UV on, with a second UV moved by
// g_mTex1Mtx for the distortion texture.
uniform vec4 posFixup;
uniform vec4 g_mWorldViewProjection[4];
uniform vec4 g_mTex1Mtx[4];
attribute vec4 POSITION0;
attribute vec4 COLOR0;
attribute vec4 TEXCOORD0;
varying vec4 vColor;
varying vec2 vUV;
varying vec2 vUV1;

vec4 mul(vec4 v, vec4 m[4])
{
    return vec4(dot(v, m[0]), dot(v, m[1]), dot(v, m[2]), dot(v, m[3]));
}

void main()
{
    gl_Position = mul(POSITION0, g_mWorldViewProjection);
    vColor = COLOR0;
    vUV = TEXCOORD0.xy;
    vUV1 = mul(vec4(TEXCOORD0.xy, 0.0, 1.0), g_mTex1Mtx).xy;

    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
