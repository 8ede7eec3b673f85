/*
 * Walks the title menu through the harness. Each test starts at the title, moves the cursor by a
 * counted number of rows, presses Start and checks which sequence clsSeqMgr reports. Tests that
 * enter play leave it again, and the finish test clears the game's finish flag, so the shared game
 * stays usable.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace aVoxelAct.Tests
{
    [Collection("game")]
    public class TitleTests
    {
        private readonly GameHarness h;

        public TitleTests(GameHarness cHarness)
        {
            h = cHarness;
            h.toTitle();
        }

        private static clsSeqMgr.enmSeq eSeq { get { return clsSeqMgr.RS().eSeq; } }

        [Fact]
        public void StartShowsTheTitleMenu()
        {
            // Sixty idle frames must neither leave the menu nor leave bBoot set.
            h.step(60);
            Assert.Equal(clsSeqMgr.enmSeq.EQ___EASY_MENU, eSeq);
            Assert.False(clsStorage.RS().bBoot);
        }

        [Fact]
        public void CursorReachesLanguageAndCameraWhichToggle()
        {
            h.toggleLanguageAndCamera(4);      // start, continue, credit, help, language
        }

        [Fact]
        public void StartEntersPlayWithThePlayerOnTheFloor()
        {
            h.press(Buttons.Start);
            Assert.Equal(clsSeqMgr.enmSeq.EQ___GAME, eSeq);
            // Waits up to 240 frames for the player to land.
            h.stepUntil(() => clsPlayer.RS().checkState(clsEntity.ST___GROUND), 240);
            float f32Y = clsPlayer.RS().sPos.Y;
            h.step(30);
            // An unchanged Y after 30 more frames shows the player rests on the floor rather than
            // passing through it.
            Assert.Equal(f32Y, clsPlayer.RS().sPos.Y);
            Assert.False(clsSeqMgr.RS().isGamePause());
            h.leaveGame();
        }

        [Fact]
        public void HelpOpensAndGoesBack()
        {
            // Three rows down from start reaches help.
            h.down(3);
            h.press(Buttons.Start);
            Assert.Equal(clsSeqMgr.enmSeq.EQ___HELP, eSeq);
            h.step(30);
            h.press(Buttons.B);
            Assert.Equal(clsSeqMgr.enmSeq.EQ___EASY_MENU, eSeq);
        }

        [Fact]
        public void CreditsOpenAndGoBack()
        {
            // Two rows down from start reaches credit.
            h.down(2);
            h.press(Buttons.Start);
            Assert.Equal(clsSeqMgr.enmSeq.EQ___CREDIT, eSeq);
            h.step(70);                        // the credits leave only after their fade
            h.press(Buttons.A);
            Assert.Equal(clsSeqMgr.enmSeq.EQ___EASY_MENU, eSeq);
        }

        [Fact]
        public void FinishGameAsksToEnd()
        {
            // The count before the press, so the check below needs only an increase.
            int s32Exits = h.s32ExitRequests;
            h.up(1);                           // the cursor wraps from start to finish
            h.press(Buttons.Start);
            h.step();                          // the game asks to exit at the end of its next frame
            Assert.True(h.s32ExitRequests > s32Exits);
            // Cleared so the shared game keeps running for later tests.
            h.cGame.bFinish = false;
        }
    }
}
