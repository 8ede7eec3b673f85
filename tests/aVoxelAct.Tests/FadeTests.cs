/*
 * Checks that a fade started fully opaque paints its own colour over a black render target. The
 * whole draw runs on the game thread through the harness's invoke, because that thread owns the
 * graphics device. One pixel is read back and compared with the fade colour.
 */
using cyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace aVoxelAct.Tests
{
    [Collection("game")]
    public class FadeTests
    {
        private readonly GameHarness h;

        public FadeTests(GameHarness cHarness)
        {
            h = cHarness;
        }

        [Fact]
        public void FadeCoversTheScreenInItsOwnColour()
        {
            Color[] asPixel = new Color[1];
            h.invoke(() =>
            {
                GraphicsDevice cDevice = clskSys.RS().cGraphicsDevice;
                RenderTarget2D cTarget = new RenderTarget2D(cDevice, clskSys.s32Width, clskSys.s32Height);
                // Starting opaque means the fade needs no frames to cover the target, so one Draw
                // call is enough.
                clskFade.t_add(clskFade.enmMode.MD___OUT, 1f, new Color(200, 100, 50), true);   // starts opaque
                cDevice.SetRenderTarget(cTarget);
                cDevice.Clear(Color.Black);
                // Straight (non-premultiplied) alpha blending lets an opaque fade replace the
                // black clear outright.
                cDevice.BlendState = BlendState.NonPremultiplied;
                clskFade.RS().Draw(new GameTime());
                cDevice.SetRenderTarget(null);
                // The game is shared by the whole "game" collection, so the fade is taken away
                // before the frame ends.
                clskFade.RS().remove();
                cTarget.GetData(0, new Rectangle(640, 360, 1, 1), asPixel, 0, 1);
                cTarget.Dispose();
            });
            // A margin of two per channel allows for rounding in blending and conversion.
            Assert.InRange(asPixel[0].R, 198, 202);
            Assert.InRange(asPixel[0].G, 98, 102);
            Assert.InRange(asPixel[0].B, 48, 52);
        }
    }
}
