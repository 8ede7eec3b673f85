/*
 * Plays the stage through the shared harness and its virtual pad. Each case starts from a fresh
 * title, begins a game and waits until the player stands on the floor. It holds the stick or
 * buttons until a condition holds, then checks score, lives, check point, skill, particles, game
 * over or game clear through the game's singletons. Every path returns to the title so the next
 * constructor can start again. The clear case also reads the saved file to see the clear count
 * stored, and then uses the title modes that count offers.
 */
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace aVoxelAct.Tests
{
    /// <summary>The stage (Content/map1.txt), left to right: skill chest, start, coin, check point, enemy, game-clear chest.</summary>
    [Collection("game")]
    public class PlayTests
    {
        private const Buttons LEFT = Buttons.LeftThumbstickLeft, RIGHT = Buttons.LeftThumbstickRight;
        /// <summary>
        /// The check point the player restarts at; 1916 is the floor height there, as the jump case
        /// shows.
        /// </summary>
        private static readonly Vector3 t_sCheckPoint = new Vector3(64, 1916, 0);
        private readonly GameHarness h;

        public PlayTests(GameHarness cHarness)
        {
            h = cHarness;
            h.toTitle();
            h.bDraw = false;
            h.startGame();
        }

        private static clsPlayer p { get { return clsPlayer.RS(); } }

        [Fact]
        public void WalkAndJumpTakeTheCoinAndTheCheckPoint()
        {
            // The coin is worth 10 coins and 10 points.
            h.holdUntil(RIGHT, () => p.s32Coins == 10, 60);
            Assert.Equal(10, p.s32Score);
            // The player keeps walking right until the check point is recorded.
            h.holdUntil(RIGHT, () => p.sPos_checkPoint_0 == t_sCheckPoint, 60);
            h.bDraw = true;
            // This frame is drawn, so the texts it prints, including the coin's pop-up, can be
            // checked.
            h.press(Buttons.A);
            Assert.True(h.shows("10"));        // the coin's score pop-up
            Assert.True(p.sPos.Y > 1916);
            h.bDraw = false;
            h.stepUntil(() => p.checkState(clsEntity.ST___GROUND), 120);
            // After the jump, the player lands back on the floor at exactly 1916.
            Assert.Equal(1916, p.sPos.Y);
            h.leaveGame();
        }

        [Fact]
        public void AJumpRaisesThirtyDustParticles()
        {
            clsParticleMgr cParticles = clsParticleMgr.RS();
            // Dust from earlier moves has to die out first, so the count that follows belongs to
            // this jump alone.
            h.stepUntil(() => cParticles.s32ActiveParticleObjects == 0, 400);
            h.press(Buttons.A);
            h.step();
            Assert.Equal(30, cParticles.s32ActiveParticleObjects);
            h.leaveGame();
        }

        [Fact]
        public void SkillChestGivesTheDoubleJumpShownOnThePauseSkillPage()
        {
            // At x -32 the player stands below the skill chest.
            h.holdUntil(LEFT, () => p.sPos.X <= -32, 60);
            h.press(Buttons.A);                // jumps into the chest floating above
            h.stepUntil(() => p.getSkill() == clsEntity.KL___2JUMP, 10);
            // The HUD's button sign has to appear before A can put the skill's sign away.
            h.stepUntil(() => clsHud.RS().bRenderButton, 200);
            h.press(Buttons.A);                // puts the skill's sign away
            h.press(Buttons.Start);
            h.down(2);
            h.bDraw = true;
            h.press(Buttons.A);
            Assert.True(h.shows("can 2 jump"));
            h.press(Buttons.B);
            Assert.False(clsSeqMgr.RS().isGamePause());
            h.leaveGame();
        }

        [Fact]
        public void EnemyHurtsFromTheSideAndIsBeatenFromAbove()
        {
            // Walking right into the enemy takes one of four lives and puts the player back at the
            // check point.
            h.holdUntil(RIGHT, () => p.s32Men == 3, 400);
            Assert.Equal(t_sCheckPoint, p.sPos);
            Assert.Equal(9, p.s32Score);       // 10 for the coin, 1 lost to the damage

            h.stepUntil(() => p.checkState(clsEntity.ST___GROUND), 120);
            h.holdUntil(RIGHT, () => p.sPos.X >= 96, 60);
            // Jumping while walking lands on the enemy. Score goes from 9 to 14, a gain of 5, and
            // no life is lost.
            h.holdUntil(RIGHT | Buttons.A, () => p.s32Score == 14, 100);
            Assert.Equal(3, p.s32Men);
            h.leaveGame();
        }

        [Fact]
        public void FallingWithTheRainbowLosesALifeAndRestartsAtTheCheckPoint()
        {
            h.holdUntil(RIGHT, () => p.sPos_checkPoint_0 == t_sCheckPoint, 60);
            // The private m_f32RainbowSec is set to 100 by reflection, on the game thread. Walking
            // left off the stage then costs a life.
            h.invoke(() => typeof(clsPlayer).GetField("m_f32RainbowSec", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(p, 100f));
            h.holdUntil(LEFT, () => p.s32Men == 3, 500);
            Assert.Equal(t_sCheckPoint, p.sPos);
            h.leaveGame();
        }

        [Fact]
        public void WithNoLifeLeftTheGameOverAsksToContinue()
        {
            // With no lives left, the next lost life opens the game-over dialog instead of a
            // restart.
            h.invoke(() => p.s32Men = 0);
            h.holdUntil(LEFT, () => clsGameMgr.RS().cOkNo != null, 500);
            Assert.Equal("gameover continue?", clsGameMgr.RS().cOkNo.sMessage);
            h.down(1);
            h.press(Buttons.A);                // OK
            // Continue restores four lives.
            Assert.Equal(4, p.s32Men);
            Assert.InRange(p.sPos.X, -1, 1);   // back at the start, its check point
            Assert.False(clsSeqMgr.RS().isGamePause());

            h.invoke(() => p.s32Men = 0);
            h.holdUntil(LEFT, () => clsGameMgr.RS().cOkNo != null, 500);
            h.press(Buttons.A);                // NO
            Assert.Equal(clsSeqMgr.enmSeq.EQ___EASY_MENU, clsSeqMgr.RS().eSeq);
        }

        [Fact]
        public void GameClearChestFadesToCreditsThenTheTitleOffersMirrorAndTpsStarts()
        {
            // The save file lives under the XDG_DATA_HOME folder the harness set for this run.
            string cSave = Path.Combine(System.Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "SavedGames", clsStorage.m_ocContainerName, clsStorage.m_ocFileName);
            h.holdUntil(RIGHT, () => p.sPos.X >= 96, 60);
            h.holdUntil(RIGHT | Buttons.A, () => p.checkState(clsEntity.ST___GET_FIN), 200);
            h.stepUntil(() => clsHud.RS().bRenderButton, 200);
            h.press(Buttons.A);
            Assert.Equal(1, clsSeqMgr.RS().s32ClearCnt);
            // After 400 frames of fade the game is still in play, and only then switches to the
            // credits.
            h.step(400);                       // the white fade
            Assert.Equal(clsSeqMgr.enmSeq.EQ___GAME, clsSeqMgr.RS().eSeq);
            h.stepUntil(() => clsSeqMgr.RS().eSeq == clsSeqMgr.enmSeq.EQ___CREDIT, 60);
            // The clear count of 1 has to be written to the save before the title can offer the
            // new modes.
            h.stepUntil(() => File.Exists(cSave) && File.ReadAllText(cSave).Contains("<m_s32ClearCnt>1<"), 200);

            h.step(70);
            // A leaves the credits. The title reads the save and then fades in over about 70
            // frames.
            h.press(Buttons.A);
            h.stepUntil(() => !clsStorage.RS().isRequest(), 300);
            h.step(70);
            h.up(1);                           // the cursor starts on continue, as a save exists
            h.press(Buttons.A);
            // One row above continue starts the TPS mode.
            Assert.True(clsSeqMgr.RS().bTpsMode);
            h.leaveGame();
            h.stepUntil(() => !clsStorage.RS().isRequest(), 300);
            h.step(70);
            // Two rows above continue starts the mirror mode.
            h.up(2);
            h.press(Buttons.A);
            Assert.True(clsSeqMgr.RS().bMirrorMode);
            h.leaveGame();
        }
    }
}
