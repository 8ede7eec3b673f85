/*
 * Works the pause menu of a running game through the shared harness and its virtual pad. Each case
 * starts from a fresh title set up in the constructor, starts a game, and moves the cursor with
 * the d-pad before pressing A. It checks the result through the game's singletons and leaves
 * through leaveGame so the next case finds the title. Drawing stays off to step faster, and is
 * switched on only around frames whose printed texts shows must read. Rows are counted from resume
 * at the top, and up wraps to the bottom.
 */
using System.Diagnostics;
using cyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace aVoxelAct.Tests
{
    /// <summary>The pause lists resume, check point, skill, help, language, camera, go to title, finish game.</summary>
    [Collection("game")]
    public class PauseTests
    {
        private readonly GameHarness h;

        public PauseTests(GameHarness cHarness)
        {
            h = cHarness;
            h.toTitle();
            h.bDraw = false;
        }

        private static clsPlayer p { get { return clsPlayer.RS(); } }
        private static bool bPaused { get { return clsSeqMgr.RS().isGamePause(); } }
        /// <summary>
        /// The question of the OK/NO dialog that is open.
        /// </summary>
        private static string cAsked { get { return clsGameMgr.RS().cOkNo.sMessage; } }

        [Fact]
        public void StartPausesAndResumes()
        {
            h.startGame();
            h.press(Buttons.Start);
            Assert.True(bPaused);
            Vector3 sPos = p.sPos;
            // While paused, ten frames of stick input must leave the player where it was.
            h.press(Buttons.LeftThumbstickRight, 10);
            Assert.Equal(sPos, p.sPos);
            h.press(Buttons.Start);
            Assert.False(bPaused);
            h.press(Buttons.LeftThumbstickRight, 10);
            Assert.True(p.sPos.X > sPos.X);
            h.leaveGame();
        }

        [Fact]
        public void PauseOnThePlayersFirstFrameThenCheckPointStartsThePlay()
        {
            // Start is held on the frame right after A, before the player has run an update.
            h.cPad.Held = Buttons.A;           // start from the title
            h.step();
            h.cPad.Held = Buttons.Start;       // the game's first update pauses before the player's first
            h.step();
            h.cPad.Held = 0;
            h.step();
            Assert.True(bPaused);
            // The player has not moved from the origin yet, so the pause came before its first
            // step.
            Assert.Equal(Vector3.Zero, p.sPos);
            // Check point is one row below resume, and the dialog opens on NO, so it takes one
            // more down to reach OK.
            h.down(1);
            h.press(Buttons.A);
            h.down(1);
            h.press(Buttons.A);                // OK
            h.stepUntil(() => p.checkState(clsEntity.ST___GROUND), 240);
            Assert.InRange(p.sPos.X, -1, 1);
            h.leaveGame();
        }

        [Fact]
        public void CheckPointAsksAndOkRestartsThereKeepingTheLives()
        {
            h.startGame();
            // The player walks past x 100, beyond the check point, so the restart visibly moves it
            // back.
            h.holdUntil(Buttons.LeftThumbstickRight, () => p.sPos.X >= 100, 100);
            h.press(Buttons.Start);
            h.down(1);
            h.press(Buttons.A);
            Assert.Equal("check point?", cAsked);
            h.press(Buttons.A);                // NO
            Assert.False(bPaused);
            Assert.True(p.sPos.X >= 100);

            h.press(Buttons.Start);
            h.down(1);
            h.press(Buttons.A);
            h.down(1);
            h.press(Buttons.A);                // OK
            Assert.False(bPaused);
            // OK puts the player back at the check point near x 64, with the four lives it had.
            Assert.InRange(p.sPos.X, 64, 65);
            Assert.Equal(4, p.s32Men);
            h.leaveGame();
        }

        [Fact]
        public void SkillAndHelpPagesShowAndBResumesThePlay()
        {
            h.startGame();
            h.press(Buttons.Start);
            // Two rows down from resume is the skill page.
            h.down(2);
            // Drawing is needed for the page's texts to be collected for shows.
            h.bDraw = true;
            h.press(Buttons.A);
            Assert.True(h.shows("- none skill -"));
            h.press(Buttons.B);
            Assert.False(bPaused);

            h.press(Buttons.Start);
            // Three rows down is the help page.
            h.down(3);
            h.press(Buttons.A);
            Assert.True(h.shows("---- help ----"));
            h.press(Buttons.B);
            Assert.False(bPaused);
            h.bDraw = false;
            h.leaveGame();
        }

        [Fact]
        public void LanguageAndCameraToggle()
        {
            h.startGame();
            h.press(Buttons.Start);
            h.toggleLanguageAndCamera(4);      // resume, check point, skill, help, language
            h.press(Buttons.Start);
            Assert.False(bPaused);
            h.leaveGame();
        }

        [Fact]
        public void GoToTitleAsksAndOkGoes()
        {
            h.startGame();
            h.press(Buttons.Start);
            // Up twice from resume wraps past finish to go to title.
            h.up(2);
            h.press(Buttons.A);
            Assert.Equal("go to title?", cAsked);
            h.press(Buttons.A);                // NO
            Assert.False(bPaused);
            h.leaveGame();                     // the same way, with OK
        }

        [Fact]
        public void FinishAsksAndOkEndsTheGame()
        {
            h.startGame();
            h.press(Buttons.Start);
            // Up once from resume wraps to finish game.
            h.up(1);
            h.press(Buttons.A);
            Assert.Equal("really?", cAsked);
            h.press(Buttons.A);                // NO
            Assert.False(bPaused);

            // The harness counts the game's exit requests and cancels them, so a rise in the count
            // shows that OK asked to end.
            int s32Exits = h.s32ExitRequests;
            h.press(Buttons.Start);
            h.up(1);
            h.press(Buttons.A);
            h.down(1);
            h.press(Buttons.A);                // OK
            h.step(2);                         // the game asks to exit at the end of the frame after next
            Assert.True(h.s32ExitRequests > s32Exits);
            h.invoke(() =>                     // the program would have ended: close what it left open
            {
                // These clear the finish flag and the open dialog, so the game can go on for
                // leaveGame.
                h.cGame.bFinish = false;
                clsGameMgr.RS().cOkNo.remove();
                clsGameMgr.RS().cOkNo = null;
            });
            h.leaveGame();
        }

        [Fact]
        public void EscapeEndsTheGame()
        {
            int s32Exits = h.s32ExitRequests;
            xdotool("keydown Escape");         // through the X server to the game's window, as a player's key
            try
            {
                // The game must ask to exit within 30 frames of the key going down.
                h.stepUntil(() => h.s32ExitRequests > s32Exits, 30);
            }
            finally
            {
                // The key is let go in finally, so a failed wait does not leave Escape held for
                // later cases.
                xdotool("keyup Escape");
                h.step(2);
            }
        }

        private static void xdotool(string cArgs)
        {
            // Waiting for xdotool makes sure the key event is sent before the game is stepped.
            using (Process cProcess = Process.Start("xdotool", cArgs)) cProcess.WaitForExit();
        }
    }
}
