/*
 * Drives the shared game through GameHarness to check the save file and the title's continue row.
 * Reaching the check point writes the save. Each test then changes the saved values, returns to
 * the title and expects them loaded back. A save cut off mid-file must leave the storage with
 * nothing loaded and still running. A joined storage must show the disabled notice, and the trial
 * must grey out continue until trial mode is switched off. Private fields of the sound manager,
 * audio engine and game are reached by reflection, as these tests need values that nothing public
 * exposes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using cyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace aVoxelAct.Tests
{
    /// <summary>Saving and loading through clsStorage and the Storage stand-in, and the trial's limits on the title.</summary>
    [Collection("game")]
    public class SaveTests
    {
        /// <summary>
        /// Flags for reaching non-public instance fields, used on clsSoundMgr, AudioEngine and
        /// clsGame1.
        /// </summary>
        private const BindingFlags PRIVATE = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly GameHarness h;

        public SaveTests(GameHarness cHarness)
        {
            h = cHarness;
            h.toTitle();
            // Drawing stays off until a test reads on-screen text, as
            // StoppedStorageShowsAutoSaveDisabled does.
            h.bDraw = false;
        }

        private static clsSeqMgr cSeq { get { return clsSeqMgr.RS(); } }

        /// <summary>The save file in the storage stand-in's folder.</summary>
        private static string cSave { get { return Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "SavedGames", clsStorage.m_ocContainerName, clsStorage.m_ocFileName); } }

        /// <summary>Plays to the check point, which saves, and goes back to the title.</summary>
        private void saveAtTheCheckPoint()
        {
            h.startGame();
            // Holds right for at most 60 frames, until the check point's X becomes 64.
            h.holdUntil(Buttons.LeftThumbstickRight, () => clsPlayer.RS().sPos_checkPoint_0.X == 64, 60);
            // The write runs on the storage's thread, so the file can appear some frames after the
            // check point is set; this waits up to 300.
            h.stepUntil(() => File.Exists(cSave), 300);
            h.leaveGame();
        }

        /// <summary>Whether the cue is among those the audio engine runs: those played in this frame at least.</summary>
        private static bool played(string cCue)
        {
            object cEngine = typeof(clsSoundMgr).GetField("m_cAudioEngine", PRIVATE).GetValue(clsSoundMgr.RS());
            // Looks for a cue with that name in the engine's private ActiveCues list.
            return ((List<Cue>)typeof(AudioEngine).GetField("ActiveCues", PRIVATE).GetValue(cEngine)).Exists(c => c.Name == cCue);
        }

        private Color continueColour()
        {
            return h.ocTexts.Find(t => t.cMessage == "continue").sColor;
        }

        [Fact]
        public void ANewStartLoadsTheClearCountCameraAndLanguageSaved()
        {
            h.invoke(() =>
            {
                // Values unlike the defaults, so the save carries something a reload can be told
                // apart by.
                cSeq.s32ClearCnt = 2;
                cSeq.bOptionCameraMode = true;
                clskSys.RS().eLanguage = clskSys.enmLanguage.LN___JAPANESE;
            });
            saveAtTheCheckPoint();
            h.invoke(() =>
            {
                // Each value is set to the opposite of what was saved, so the asserts below pass
                // only if the title reload reads them back from the file.
                cSeq.s32ClearCnt = 0;
                cSeq.bOptionCameraMode = false;
                clskSys.RS().eLanguage = clskSys.enmLanguage.LN___ENGLISH;
            });
            h.toTitle(false);
            Assert.Equal(2, cSeq.s32ClearCnt);
            Assert.True(cSeq.bOptionCameraMode);
            Assert.Equal(clskSys.enmLanguage.LN___JAPANESE, clskSys.RS().eLanguage);
        }

        [Fact]
        public void ABrokenSaveCountsAsNone()
        {
            // A fresh data folder may lack the save's directory.
            Directory.CreateDirectory(Path.GetDirectoryName(cSave));
            File.WriteAllText(cSave, "<?xml version=\"1.0\"?>\n<stcSaveLoadData><m_s32Sc");   // cut off while written
            h.toTitle(false);
            // The parse failure leaves nothing loaded and no file counted, and the storage is not
            // stopped by it.
            Assert.False(clsStorage.RS().bLoaded);
            Assert.False(clsStorage.RS().bExistFile);
            Assert.False(clsStorage.RS().bShouldStop);
        }

        [Fact]
        public void StoppedStorageShowsAutoSaveDisabled()
        {
            h.invoke(() => clsStorage.RS().Join());   // what the game's end does: the thread ends, saving is off
            try
            {
                Assert.True(clsStorage.RS().bShouldStop);
                // Waits until the count one frame ahead has bit 8 clear, the phase in which the
                // line is drawn. For example, a count of 255 gives 256, which has the bit set, so
                // the wait goes on. The 300-frame limit exceeds the 256-frame half cycle, so the
                // phase is always reached.
                h.stepUntil(() => ((clskSys.RS().s32GameCnt + 1) & 256) == 0, 300);   // the line blinks
                h.bDraw = true;
                // Two drawn frames fill the harness's text list before it is searched.
                h.step(2);
                Assert.True(h.shows("- Auto Save disabled -"));
            }
            finally
            {
                // Nothing restarts a stopped storage: a new one, as the game's LoadContent makes it.
                h.invoke(() => typeof(clsGame1).GetField("m_cStorage", PRIVATE).SetValue(h.cGame, new clsStorage()));
            }
        }

        [Fact]
        public void TheTrialRefusesContinueAndThePaidGameContinuesFromTheSave()
        {
            saveAtTheCheckPoint();
            h.toTitle(false);
            Assert.True(clsStorage.RS().bLoaded);
            // A dark grey continue row marks it as refused in the trial.
            Assert.Equal(new Color(0.2f, 0.2f, 0.2f), continueColour());
            h.cPad.Held = Buttons.A;           // the cursor starts on continue, as a save exists
            h.step();
            // In the trial, A on continue plays the refusal cue instead of starting play.
            Assert.True(played("se_adv_no_0"));
            h.cPad.Held = 0;
            h.step();
            // After the release the title menu is still up.
            Assert.Equal(clsSeqMgr.enmSeq.EQ___EASY_MENU, cSeq.eSeq);

            Guide.IsTrialMode = false;
            try
            {
                // One frame for the title to redraw continue in white once the trial is off.
                h.step();
                Assert.Equal(Color.White, continueColour());
                h.press(Buttons.A);
                Assert.Equal(clsSeqMgr.enmSeq.EQ___GAME, cSeq.eSeq);
                // The coins and position come from the save. X may sit up to one unit past the
                // check point's 64.
                Assert.Equal(10, clsPlayer.RS().s32Coins);
                Assert.InRange(clsPlayer.RS().sPos.X, 64, 65);
            }
            finally
            {
                // Restored so later tests in the shared game run as the trial again.
                Guide.IsTrialMode = true;
            }
            h.leaveGame();
        }

        [Fact]
        public void TheMarketplaceButtonWithNobodySignedInPlaysNo()
        {
            // Checked first, so the cue found after X can only have come from this press.
            Assert.False(played("se_adv_no_0"));
            h.cPad.Held = Buttons.X;
            h.step();
            Assert.True(played("se_adv_no_0"));
            h.cPad.Held = 0;
            h.step();
            Assert.Equal(clsSeqMgr.enmSeq.EQ___EASY_MENU, cSeq.eSeq);
        }
    }
}
