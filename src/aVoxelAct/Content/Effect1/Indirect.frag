// gTexture0 read at UVs pushed by gTexture1 (its red and green around 0.5, wrapped), times g_fIndirectForce,
// times the vertex colour.
uniform sampler2D gTexture0;
uniform sampler2D gTexture1;
uniform vec4 g_fIndirectForce;
varying vec4 vColor;
varying vec2 vUV;
varying vec2 vUV1;

void main()
{
    vec2 push = texture2D(gTexture1, fract(vUV1)).rg * 2.0 - 1.0;
    gl_FragColor = texture2D(gTexture0, vUV + push * g_fIndirectForce.x) * vColor;
}
