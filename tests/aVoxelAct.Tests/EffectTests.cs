/*
 * Two tests drive the running game through the shared GameHarness. The first test loads Effect1
 * through the game's ContentManager inside invoke, sets its parameters and draws one triangle with
 * each named technique. The second test starts a game and switches the glare preset. It steps one
 * drawn frame per preset, reads the sample weights back from the effect, and restores the
 * cross-screen preset in a finally block before leaving the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace aVoxelAct.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these tests and any other "game"
    /// tests never drive the harness together.
    /// </summary>
    [Collection("game")]
    public class EffectTests
    {
        private readonly GameHarness m_cHarness;

        public EffectTests(GameHarness cHarness)
        {
            m_cHarness = cHarness;
        }

        // Loads Effect1 as clskSys does, sets every parameter the game sets with the type it sets it with (a
        // missing or mistyped one throws), and draws once with every technique the game selects (its GLSL compiles
        // and links).
        [Fact]
        public void Effect1HoldsEveryTechniqueAndParameterTheGameUses()
        {
            m_cHarness.invoke(() =>
            {
                Effect cEffect = clsGame1.RS().Content.Load<Effect>("Effect1");
                GraphicsDevice cDevice = cEffect.GraphicsDevice;
                foreach (string name in new[] { "g_mWorld", "g_mWorldViewProjection", "g_mTex1Mtx" })
                    cEffect.Parameters[name].SetValue(Matrix.Identity);
                foreach (string name in new[] { "gMaterialAmbientColor4", "gLightDiffuseColor4", "gMaterialColor4" })
                    cEffect.Parameters[name].SetValue(Vector4.One);
                foreach (string name in new[] { "gLightDir3", "gEyePosition" })
                    cEffect.Parameters[name].SetValue(Vector3.UnitZ);
                foreach (string name in new[] { "g_fMiddleGray", "g_fBloomScale", "g_fStarScale", "g_fIndirectForce" })
                    cEffect.Parameters[name].SetValue(1f);
                foreach (string name in new[] { "g_avSampleOffsets", "g_avSampleWeights" })
                    cEffect.Parameters[name].SetValue(new Vector4[16]);
                // A 1×1 texture is bound to gTexture0 to gTexture7, so every sampler a technique
                // uses has a texture when it draws.
                Texture2D cTexture = new Texture2D(cDevice, 1, 1);
                for (int i = 0; i < 8; i++)
                    cEffect.Parameters["gTexture" + i].SetValue(cTexture);

                // Three vertices with a position and a texture coordinate each, which make exactly
                // one triangle for the TriangleList draw below.
                VertexPositionTexture[] sTriangle = { new VertexPositionTexture(Vector3.Zero, Vector2.Zero),
                    new VertexPositionTexture(Vector3.UnitX, Vector2.UnitX), new VertexPositionTexture(Vector3.UnitY, Vector2.UnitY) };
                foreach (string name in new[] { "technique_PNC", "technique_HardwareInstancing", "technique_Indirect",
                    "technique_DownScale4x4PS", "technique_BrightPassFilterPS", "technique_GaussBlur5x5PS", "technique_BloomPS",
                    "technique_StarPS", "technique_MergeTextures_4PS", "technique_MergeTextures_8PS", "technique_Invincible",
                    "technique_FinalScenePassPS" })
                {
                    cEffect.CurrentTechnique = cEffect.Techniques[name];
                    // Apply sets the pass's shaders and pushes the parameter values, so the
                    // following draw has to use that shader pair.
                    cEffect.CurrentTechnique.Passes[0].Apply();
                    cDevice.DrawUserPrimitives(PrimitiveType.TriangleList, sTriangle, 0, 1);
                }
            });
        }

        // The star's last pass merges the preset's lines alike: none for the natural glare (at a chest), six
        // for the snow cross.
        [Fact]
        public void StarMergeWeighsEachLineOfThePresetAlikeAndNoOther()
        {
            m_cHarness.toTitle();
            m_cHarness.startGame();
            try
            {
                // new Vector4[8] is eight zero vectors, so the natural preset must leave every one
                // of the first eight weights at zero.
                Assert.Equal(new Vector4[8], merged(clsPostEffect.EGLARELIBTYPE.GLT_NATURAL));
                Vector4[] asWeights = merged(clsPostEffect.EGLARELIBTYPE.GLT_FILTER_SNOWCROSS);
                Assert.All(asWeights[..6], s => Assert.Equal(1 / 6f, s.X, 5));
                // Slots 6 and 7 must be zero, so no weight is left over from a line outside the
                // preset.
                Assert.Equal(new Vector4[2], asWeights[6..]);
            }
            finally
            {
                // The restore sits in finally so it runs even when an assertion fails. leaveGame
                // below runs only when both presets pass.
                m_cHarness.invoke(() => clsPostEffect.RS().setGlareDef(clsPostEffect.EGLARELIBTYPE.GLT_FILTER_CROSSSCREEN));
            }
            m_cHarness.leaveGame();
        }

        /// <summary>The first eight weights the merge leaves in the effect on a frame drawn with the preset.</summary>
        private Vector4[] merged(clsPostEffect.EGLARELIBTYPE eGlare)
        {
            m_cHarness.invoke(() => clsPostEffect.RS().setGlareDef(eGlare));
            m_cHarness.bDraw = true;
            m_cHarness.step();
            Vector4[] asWeights = null;
            // asWeights is assigned inside the lambda, so it is non-null here only if invoke has
            // run the action before it returns.
            m_cHarness.invoke(() => asWeights = cyviLix.clskSys.RS().cEffect.Parameters["g_avSampleWeights"].GetValueVector4Array());
            // The range copies the first eight elements; an array shorter than eight would throw.
            return asWeights[..8];
        }
    }
}
