using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using cyviLix;

namespace aVoxelAct.Tests
{
    // The one thread that owns the game singleton clsGame1 (made once per process) and its graphics device, made
    // on first use: MonoGame draws only on the thread that made the device. Tests run game code through Run.
    static class GameThread
    {
        private static readonly BlockingCollection<Action> s_cQueue = new BlockingCollection<Action>();

        static GameThread()
        {
            new Thread(() => { foreach (Action cAction in s_cQueue.GetConsumingEnumerable()) cAction(); }) { IsBackground = true }.Start();
        }

        public static void Run(Action cAction)
        {
            ExceptionDispatchInfo cError = null;
            using ManualResetEventSlim cDone = new ManualResetEventSlim();
            s_cQueue.Add(() =>
            {
                try
                {
                    if (clsGame1.RS().GraphicsDevice == null) clskSys.RS().cGraphics.ApplyChanges();
                    cAction();
                }
                catch (Exception e) { cError = ExceptionDispatchInfo.Capture(e); }
                cDone.Set();
            });
            cDone.Wait();
            cError?.Throw();
        }
    }
}
