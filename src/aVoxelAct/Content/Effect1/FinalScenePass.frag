// The scene with the bloom and the star added on.
uniform sampler2D gTexture0;
uniform sampler2D gTexture1;
uniform sampler2D gTexture2;
uniform vec4 g_fBloomScale;
uniform vec4 g_fStarScale;
varying vec2 vUV;

void main()
{
    vec3 scene = texture2D(gTexture0, vUV).rgb;
    vec3 bloom = texture2D(gTexture1, vUV).rgb;
    vec3 star = texture2D(gTexture2, vUV).rgb;
    gl_FragColor = vec4(scene + g_fBloomScale.x * bloom + g_fStarScale.x * star, 1.0);
}
