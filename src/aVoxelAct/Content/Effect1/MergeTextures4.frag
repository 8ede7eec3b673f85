// Four textures added up, each by its weight.
uniform sampler2D gTexture0;
uniform sampler2D gTexture1;
uniform sampler2D gTexture2;
uniform sampler2D gTexture3;
uniform vec4 g_avSampleWeights[16];
varying vec2 vUV;

void main()
{
    vec3 sum = texture2D(gTexture0, vUV).rgb * g_avSampleWeights[0].rgb
        + texture2D(gTexture1, vUV).rgb * g_avSampleWeights[1].rgb
        + texture2D(gTexture2, vUV).rgb * g_avSampleWeights[2].rgb
        + texture2D(gTexture3, vUV).rgb * g_avSampleWeights[3].rgb;
    gl_FragColor = vec4(sum, 1.0);
}
