/*
 * PadTests drive clskPad by hand, one frame at a time, in the order its update uses, to check
 * trigger, repeat and release timing and how pads merge. MouseTests run in the shared game and
 * check that the peripheral state picks up the mouse position each frame.
 */
using cyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace aVoxelAct.Tests
{
    public class PadTests
    {
        // One frame of a pad as clskPad.update builds it: clear, the held mask, then repeat and edges.
        private static void frame(clskPad cPad, uint u32Beta)
        {
            cPad.clear();
            cPad.u32Beta = u32Beta;
            // repeat has to see the previous mask while u32Beta already holds the new one.
            cPad.repeat(cPad.u32Beta_old);
            // Trigger bits come from comparing the old mask with the new one, as do the release
            // bits on the next line.
            cPad.u32Trig = clskMisc.getTrigBit(cPad.u32Beta_old, cPad.u32Beta);
            cPad.u32Rel = clskMisc.getDownBit(cPad.u32Beta_old, cPad.u32Beta);
        }

        [Fact]
        public void HeldButtonTriggersOnceThenRepeatsAfterDelayAndReleases()
        {
            clskPad cPad = new clskPad(-1);
            var trig = new System.Collections.Generic.List<int>();
            var rep = new System.Collections.Generic.List<int>();
            for (int i = 0; i < 20; i++)
            {
                frame(cPad, clskPad.P_A);
                if (cPad.trig(clskPad.P_A)) trig.Add(i);
                if (cPad.rep(clskPad.P_A)) rep.Add(i);
            }
            // A held button triggers only on the frame it goes down.
            Assert.Equal(new[] { 0 }, trig);
            // first unchanged frame, then after the 10-frame delay once every three frames
            Assert.Equal(new[] { 1, 13, 16, 19 }, rep);

            // Letting go sets the release bit and clears the held bit in the same frame.
            frame(cPad, 0);
            Assert.True(cPad.rel(clskPad.P_A));
            Assert.False(cPad.beta(clskPad.P_A));
        }

        [Fact]
        public void MergeOrsMasksAndTakesTheOtherPadsDeflection()
        {
            clskPad cMerge = new clskPad(-1);
            clskPad cPad0 = new clskPad(0);
            clskPad cPad1 = new clskPad(1);
            cPad0.u32Beta = clskPad.P_A;
            cPad0.sL1 = new Microsoft.Xna.Framework.Vector2(0.5f, 0);
            cPad1.u32Beta = clskPad.P_B;
            cPad1.sL1 = new Microsoft.Xna.Framework.Vector2(0, -1);

            // Masks are ORed. Each stick axis ends with the deflection the pads give it: x 0.5
            // from pad 0 and y -1 from pad 1.
            cMerge.mergeButton(cPad0);
            cMerge.mergeButton(cPad1);

            Assert.Equal(clskPad.P_A | clskPad.P_B, cMerge.u32Beta);
            Assert.Equal(new Microsoft.Xna.Framework.Vector2(0.5f, -1), cMerge.sL1);
        }
    }

    [Collection("game")]
    public class MouseTests
    {
        private readonly GameHarness h;

        public MouseTests(GameHarness cHarness)
        {
            h = cHarness;
        }

        [Fact]
        public void EachFrameReadsTheMouse()
        {
            // The position is set on the game thread, and the next update reads it, hence the
            // extra step.
            h.invoke(() => Mouse.SetPosition(12, 34));
            h.step();
            Assert.Equal(new Point(12, 34), clskPeripheral.RS().sMouseState.Position);
        }
    }
}
