/*
 * Checks two library helpers that need no running game: segment-against-triangle hits from
 * clskColli, and the range of clskMath.randPM.
 */
using System.Linq;
using cyviLix;
using Microsoft.Xna.Framework;
using Xunit;

namespace aVoxelAct.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void SegmentHitsATriangleOnlyWhenItReachesItAndGivesTheHitDistance()
        {
            Vector3[] asTriangle = { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(0, 1, 0) };
            Vector3 sNormal = Vector3.Zero;
            float f32Most = 0;

            // The segment stops at z -5, before it reaches the triangle's plane at z 0.
            Assert.False(clskColli.cross3d_Triangle_Line(asTriangle, new[] { new Vector3(0, 0, -10), new Vector3(0, 0, -5) }, ref sNormal, ref f32Most));
            // This segment crosses the plane at x 5, outside the triangle.
            Assert.False(clskColli.cross3d_Triangle_Line(asTriangle, new[] { new Vector3(5, 0, -10), new Vector3(5, 0, 10) }, ref sNormal, ref f32Most));
            // Running from z -4 to 12, the segment meets the plane 4 units from its start, and
            // f32Most reports that distance.
            Assert.True(clskColli.cross3d_Triangle_Line(asTriangle, new[] { new Vector3(0, 0, -4), new Vector3(0, 0, 12) }, ref sNormal, ref f32Most));
            Assert.Equal(4, f32Most, 3);
        }

        [Fact]
        public void RandPMSpansMinusMaxToMax()
        {
            // Three hundred draws with a maximum of 1 should meet every value between -1 and 1.
            int[] as32 = Enumerable.Range(0, 300).Select(i => clskMath.randPM(1)).Distinct().OrderBy(i => i).ToArray();
            Assert.Equal(new[] { -1, 0, 1 }, as32);
        }
    }
}
