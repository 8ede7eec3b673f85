// Eight textures added up, each by its weight.
uniform sampler2D gTexture0;
uniform sampler2D gTexture1;
uniform sampler2D gTexture2;
uniform sampler2D gTexture3;
uniform sampler2D gTexture4;
uniform sampler2D gTexture5;
uniform sampler2D gTexture6;
uniform sampler2D gTexture7;
uniform vec4 g_avSampleWeights[16];
varying vec2 vUV;

void main()
{
    vec3 sum = texture2D(gTexture0, vUV).rgb * g_avSampleWeights[0].rgb
        + texture2D(gTexture1, vUV).rgb * g_avSampleWeights[1].rgb
        + texture2D(gTexture2, vUV).rgb * g_avSampleWeights[2].rgb
        + texture2D(gTexture3, vUV).rgb * g_avSampleWeights[3].rgb
        + texture2D(gTexture4, vUV).rgb * g_avSampleWeights[4].rgb
        + texture2D(gTexture5, vUV).rgb * g_avSampleWeights[5].rgb
        + texture2D(gTexture6, vUV).rgb * g_avSampleWeights[6].rgb
        + texture2D(gTexture7, vUV).rgb * g_avSampleWeights[7].rgb;
    gl_FragColor = vec4(sum, 1.0);
}
