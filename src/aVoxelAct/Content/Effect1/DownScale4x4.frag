// The mean of the 16 texels of a 4x4 block.
uniform sampler2D gTexture0;
uniform vec4 g_avSampleOffsets[16];
varying vec2 vUV;

void main()
{
    vec3 sum = vec3(0.0);
    for (int i = 0; i < 16; i++)
        sum += texture2D(gTexture0, vUV + g_avSampleOffsets[i].xy).rgb;
    gl_FragColor = vec4(sum / 16.0, 1.0);
}
