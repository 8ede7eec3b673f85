using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace aVoxelAct.Tests
{
    public class SoundTests
    {
        [Fact]
        public void EveryCueTheCodePlaysIsInTheBanks()
        {
            string cSrc = Path.Combine(AppContext.BaseDirectory, "../../../../../src/aVoxelAct");
            string[] ocNames = Directory.GetFiles(cSrc, "*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"(?:\.play|setAndPlay_bgm)\s*\(\s*""(\w+)"""))
                .Select(m => m.Groups[1].Value).Distinct().ToArray();
            Assert.Equal(30, ocNames.Length);

            clsSoundMgr cSound = new clsSoundMgr();
            foreach (string cName in ocNames) cSound.play(cName);
            cSound.update();
        }

        [Fact]
        public void BgmLoopsPausesResumesAndStops()
        {
            clsSoundMgr cSound = new clsSoundMgr();
            FieldInfo cField = typeof(clsSoundMgr).GetField("m_cCue", BindingFlags.NonPublic | BindingFlags.Instance);
            cSound.setAndPlay_bgm("bgm_stage_0");
            Cue cCue = (Cue)cField.GetValue(cSound);

            Thread.Sleep(300);              // longer than the placeholder wave: the cue loops it
            cSound.update();
            Assert.True(cCue.IsPlaying);

            cSound.pause_bgm();
            Assert.True(cCue.IsPaused);
            cSound.resume_bgm();
            Assert.True(cCue.IsPlaying);
            Assert.False(cCue.IsPaused);

            cSound.stop_bgm();
            Assert.True(cCue.IsStopped);
            Assert.Null(cField.GetValue(cSound));
        }
    }
}
