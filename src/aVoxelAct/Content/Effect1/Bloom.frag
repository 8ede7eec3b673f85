// The 15 taps of a line blur, weighted as given.
uniform sampler2D gTexture0;
uniform vec4 g_avSampleOffsets[16];
uniform vec4 g_avSampleWeights[16];
varying vec2 vUV;

void main()
{
    vec3 sum = vec3(0.0);
    for (int i = 0; i < 15; i++)
        sum += texture2D(gTexture0, vUV + g_avSampleOffsets[i].xy).rgb * g_avSampleWeights[i].rgb;
    gl_FragColor = vec4(sum, 1.0);
}
