using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using cyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace aVoxelAct.Tests
{
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameHarness> { }

    /// <summary>
    /// Runs the one real game loop (clsGame1 exists once per process) on its own thread with the
    /// stand-in pad, as Program.Main does, and steps it from the tests one update at a time.
    /// The game's exit requests are counted and cancelled, so one test ending the game does not end
    /// the others.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        public VirtualPad cPad;
        public int s32ExitRequests;
        /// <summary>Whether the frames stepped are drawn: llvmpipe draws slowly, so waits nobody looks at may turn it off.</summary>
        public bool bDraw = true;
        /// <summary>The texts (clskMisc.GP) the last frame printed, if it was drawn.</summary>
        public readonly List<clskOneFontMessage> ocTexts = new List<clskOneFontMessage>();

        private readonly SemaphoreSlim m_cGo = new SemaphoreSlim(0);
        private readonly SemaphoreSlim m_cUpdated = new SemaphoreSlim(0);
        private Exception m_cError;
        private Action m_cAction;

        public GameHarness()
        {
            freshSaveFolder();
            Thread cThread = new Thread(run) { IsBackground = true, Name = "game" };
            cThread.Start();
            wait();
        }

        public clsGame1 cGame { get { return clsGame1.RS(); } }

        /// <summary>Points the storage stand-in at a new, empty save folder.</summary>
        public string freshSaveFolder()
        {
            string cFolder = Path.Combine(Path.GetTempPath(), "aVoxelAct.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(cFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", cFolder);
            return cFolder;
        }

        /// <summary>Lets the game draw the last frame and run s32Frames more updates.</summary>
        public void step(int s32Frames = 1)
        {
            for (int i = 0; i < s32Frames; i++)
            {
                m_cGo.Release();
                wait();
            }
        }

        /// <summary>Runs the action on the game's thread (which owns the graphics device) within the next update.</summary>
        public void invoke(Action cAction)
        {
            Exception cError = null;
            m_cAction = () => { try { cAction(); } catch (Exception e) { cError = e; } };
            step();
            if (cError != null) throw new Exception("the action threw on the game thread", cError);
        }

        /// <summary>Steps until the condition holds, failing after s32MaxFrames.</summary>
        public void stepUntil(Func<bool> bCondition, int s32MaxFrames = 600)
        {
            for (int i = 0; i < s32MaxFrames; i++)
            {
                if (bCondition()) return;
                step();
            }
            Assert.True(bCondition(), "condition not reached in " + s32MaxFrames + " frames");
        }

        /// <summary>Holds the buttons for s32Frames updates, then lets them go for one.</summary>
        public void press(Buttons eButtons, int s32Frames = 1)
        {
            cPad.Held = eButtons;
            step(s32Frames);
            cPad.Held = 0;
            step();
        }

        /// <summary>Holds the buttons until the condition holds (failing after s32MaxFrames), then lets them go.</summary>
        public void holdUntil(Buttons eButtons, Func<bool> bCondition, int s32MaxFrames = 600)
        {
            cPad.Held = eButtons;
            stepUntil(bCondition, s32MaxFrames);
            cPad.Held = 0;
        }

        /// <summary>
        /// From the top of a menu whose s32Down-th row below is "language" and the next "camera":
        /// A toggles each alone (on the second held frame, as it repeats), and toggled again both are back.
        /// </summary>
        public void toggleLanguageAndCamera(int s32Down)
        {
            int s32Language = clskSys.RS().s32Language;
            bool bCamera = clsSeqMgr.RS().bOptionCameraMode;

            down(s32Down);
            press(Buttons.A, 2);
            Assert.Equal(s32Language ^ 1, clskSys.RS().s32Language);
            Assert.Equal(bCamera, clsSeqMgr.RS().bOptionCameraMode);

            down(1);
            press(Buttons.A, 2);
            Assert.Equal(!bCamera, clsSeqMgr.RS().bOptionCameraMode);

            press(Buttons.A, 2);
            up(1);
            press(Buttons.A, 2);
            Assert.Equal(s32Language, clskSys.RS().s32Language);
            Assert.Equal(bCamera, clsSeqMgr.RS().bOptionCameraMode);
        }

        public bool shows(string cText) { return ocTexts.Exists(t => t.cMessage == cText); }

        public void down(int s32Times) { for (int i = 0; i < s32Times; i++) press(Buttons.DPadDown); }
        public void up(int s32Times) { for (int i = 0; i < s32Times; i++) press(Buttons.DPadUp); }

        /// <summary>
        /// Brings the game to a new title menu that takes input, with a fresh save folder (or, as a new
        /// start of the game, with the same one): the screens' own exits leave play; the title is
        /// entered twice, as its cursor follows the save the storage knew when the title opened.
        /// </summary>
        public void toTitle(bool bFreshSave = true)
        {
            bDraw = false;
            cPad.Held = 0;
            if (bFreshSave)
            {
                freshSaveFolder();
                invoke(() =>                   // what a new start without a save has
                {
                    clsSeqMgr.RS().s32ClearCnt = 0;
                    clsSeqMgr.RS().bOptionCameraMode = false;
                    clskSys.RS().eLanguage = clskSys.enmLanguage.LN___ENGLISH;
                });
            }
            if (clsSeqMgr.RS().eSeq == clsSeqMgr.enmSeq.EQ___GAME) leaveGame();
            for (int i = 0; i < 2; i++)
            {
                invoke(() => clsSeqMgr.RS().changeSeq(clsSeqMgr.enmSeq.EQ___EASY_MENU));
                stepUntil(() => !clsStorage.RS().isRequest(), 300);
            }
            step(69);                          // the title's fade in
            bDraw = true;
            step();
        }

        /// <summary>Starts a game from the title and waits until the player stands on the floor.</summary>
        public void startGame()
        {
            press(Buttons.Start);
            stepUntil(() => clsPlayer.RS().checkState(clsEntity.ST___GROUND), 240);
        }

        /// <summary>Start opens the pause; "go to title" and OK return to the title menu.</summary>
        public void leaveGame()
        {
            if (!clsSeqMgr.RS().isGamePause()) press(Buttons.Start);
            up(2);                             // from resume, up wraps to finish, then go to title
            press(Buttons.A);
            down(1);                           // the dialog opens on NO
            press(Buttons.A);
            Assert.Equal(clsSeqMgr.enmSeq.EQ___EASY_MENU, clsSeqMgr.RS().eSeq);
        }

        private void wait()
        {
            if (!m_cUpdated.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("the game loop stopped");
            if (m_cError != null) throw new Exception("the game loop threw", m_cError);
        }

        private void run()
        {
            try
            {
                clsGame1 cGame = clsGame1.RS();
                cPad = new VirtualPad(cGame);
                cGame.Components.Add(cPad);
                cGame.Components.Add(new Gate(this, cGame));
                cGame.Components.Add(new Texts(this, cGame));
                cGame.Exiting += (s, e) => { s32ExitRequests++; e.Cancel = true; };
                cGame.Run();
            }
            catch (Exception e)
            {
                m_cError = e;
            }
            m_cUpdated.Release();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The last update of each frame: hands control to the test and, once let go, restarts the
        /// game's clock, so every frame is one fixed-step update and one draw (none while bDraw is off).
        /// </summary>
        private class Gate : GameComponent
        {
            private readonly GameHarness m_rcHarness;

            public Gate(GameHarness rcHarness, Game cGame) : base(cGame)
            {
                m_rcHarness = rcHarness;
                UpdateOrder = int.MaxValue;
            }

            public override void Update(GameTime cGameTime)
            {
                m_rcHarness.m_cUpdated.Release();
                m_rcHarness.m_cGo.Wait();
                Action cAction = m_rcHarness.m_cAction;
                m_rcHarness.m_cAction = null;
                if (cAction != null) cAction();
                m_rcHarness.ocTexts.Clear();
                if (!m_rcHarness.bDraw) Game.SuppressDraw();
                Game.ResetElapsedTime();
            }
        }

        /// <summary>Drawn just before clsEnd prints the frame's texts: keeps a copy of them.</summary>
        private class Texts : DrawableGameComponent
        {
            private static readonly FieldInfo t_cList = typeof(clskMisc).GetField("t_sOneGp_list", BindingFlags.NonPublic | BindingFlags.Static);
            private readonly GameHarness m_rcHarness;

            public Texts(GameHarness rcHarness, Game cGame) : base(cGame)
            {
                m_rcHarness = rcHarness;
                DrawOrder = 2099999999;
            }

            public override void Draw(GameTime cGameTime)
            {
                m_rcHarness.ocTexts.AddRange((List<clskOneFontMessage>)t_cList.GetValue(null));
            }
        }
    }
}
