// Particles: the unit block of stream 0, drawn once per instance of stream 1, which holds its position and
// scale (TEXCOORD0), colour (TEXCOORD1) and rotation axis and angle in radians (TEXCOORD2); lit as PNC.vert.
uniform vec4 posFixup;
uniform vec4 g_mWorld[4];
uniform vec4 g_mWorldViewProjection[4];
uniform vec4 gMaterialAmbientColor4;
uniform vec4 gLightDir3;
uniform vec4 gLightDiffuseColor4;
uniform vec4 gMaterialColor4;
attribute vec4 POSITION0;
attribute vec4 NORMAL0;
attribute vec4 TEXCOORD0;
attribute vec4 TEXCOORD1;
attribute vec4 TEXCOORD2;
varying vec4 vColor;

vec4 mul(vec4 v, vec4 m[4])
{
    return vec4(dot(v, m[0]), dot(v, m[1]), dot(v, m[2]), dot(v, m[3]));
}

vec3 rotate(vec3 v)
{
    vec3 axis = TEXCOORD2.xyz;
    float c = cos(TEXCOORD2.w);
    return v * c + cross(axis, v) * sin(TEXCOORD2.w) + axis * dot(axis, v) * (1.0 - c);
}

void main()
{
    vec4 position = vec4(rotate(POSITION0.xyz * TEXCOORD0.w) + TEXCOORD0.xyz, 1.0);
    gl_Position = mul(mul(position, g_mWorld), g_mWorldViewProjection);
    vec3 normal = normalize(mul(vec4(rotate(NORMAL0.xyz), 0.0), g_mWorld).xyz);
    vec3 light = gMaterialAmbientColor4.rgb + gLightDiffuseColor4.rgb * max(dot(normal, gLightDir3.xyz), 0.0);
    vec4 color = TEXCOORD1 * gMaterialColor4;
    vColor = vec4(color.rgb * light, color.a);

    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
