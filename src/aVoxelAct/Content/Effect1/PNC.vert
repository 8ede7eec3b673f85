// Voxel models: vertex colour lit by an ambient and one directional light (VertexPositionNormalColor).
uniform vec4 posFixup;
uniform vec4 g_mWorld[4];
uniform vec4 g_mWorldViewProjection[4];
uniform vec4 gMaterialAmbientColor4;
uniform vec4 gLightDir3;
uniform vec4 gLightDiffuseColor4;
attribute vec4 POSITION0;
attribute vec4 NORMAL0;
attribute vec4 COLOR0;
varying vec4 vColor;

vec4 mul(vec4 v, vec4 m[4])
{
    return vec4(dot(v, m[0]), dot(v, m[1]), dot(v, m[2]), dot(v, m[3]));
}

void main()
{
    gl_Position = mul(POSITION0, g_mWorldViewProjection);
    vec3 normal = normalize(mul(vec4(NORMAL0.xyz, 0.0), g_mWorld).xyz);
    vec3 light = gMaterialAmbientColor4.rgb + gLightDiffuseColor4.rgb * max(dot(normal, gLightDir3.xyz), 0.0);
    vColor = vec4(COLOR0.rgb * light, COLOR0.a);

    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
