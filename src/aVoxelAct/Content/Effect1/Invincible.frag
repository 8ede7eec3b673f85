// The scene tinted with rainbow bands running across the screen.
uniform sampler2D gTexture0;
varying vec2 vUV;

void main()
{
    vec3 rainbow = 0.5 + 0.5 * cos(6.2832 * (vUV.x + vUV.y + vec3(0.0, 0.333, 0.667)));
    gl_FragColor = vec4(mix(texture2D(gTexture0, vUV).rgb, rainbow, 0.4), 1.0);
}
