// The bright parts: the 13-tap 5x5 blur (its weights add up to 1) above 0.85, so only near-white areas go on,
// scaled by the key g_fMiddleGray and by 100 up to the strength the bloom and star passes expect.
uniform sampler2D gTexture0;
uniform vec4 g_avSampleOffsets[16];
uniform vec4 g_avSampleWeights[16];
uniform vec4 g_fMiddleGray;
varying vec2 vUV;

void main()
{
    vec3 sum = vec3(0.0);
    for (int i = 0; i < 13; i++)
        sum += texture2D(gTexture0, vUV + g_avSampleOffsets[i].xy).rgb * g_avSampleWeights[i].rgb;
    gl_FragColor = vec4(max(sum - 0.85, 0.0) * g_fMiddleGray.x * 100.0, 1.0);
}
