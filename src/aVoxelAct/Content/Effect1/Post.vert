// Post passes: a screen quad (VertexPositionTexture, or VertexPositionTexture2 whose second UV is the same).
uniform vec4 posFixup;
uniform vec4 g_mWorldViewProjection[4];
attribute vec4 POSITION0;
attribute vec4 TEXCOORD0;
varying vec2 vUV;

vec4 mul(vec4 v, vec4 m[4])
{
    return vec4(dot(v, m[0]), dot(v, m[1]), dot(v, m[2]), dot(v, m[3]));
}

void main()
{
    gl_Position = mul(POSITION0, g_mWorldViewProjection);
    vUV = TEXCOORD0.xy;

    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
