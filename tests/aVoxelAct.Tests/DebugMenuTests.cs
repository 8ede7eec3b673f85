using System.Collections.Generic;
using cyviLix;
using Xunit;

namespace aVoxelAct.Tests
{
    [Collection("game")]
    public class DebugMenuTests
    {
        // The menu reads the game's merged pad; the game stands still between its updates, and the
        // pad's masks are set here directly.
        public DebugMenuTests(GameHarness cHarness)
        {
        }

        private static clskDebugMenu newMenu()
        {
            return new clskDebugMenu();
        }

        // One update with these buttons just pressed.
        private static void press(clskDebugMenu cMenu, params uint[] au32Trig)
        {
            foreach (uint u32Trig in au32Trig)
            {
                clskPeripheral.RS().cPadM.u32Trig = u32Trig;
                cMenu.update();
            }
            clskPeripheral.RS().cPadM.u32Trig = 0;
        }

        private static Delegate_DebugMenu record(List<string> acCalls, string cName)
        {
            return (x, y, s32Cursor, f32Fine) => { acCalls.Add($"{cName} {x},{y} {s32Cursor} {f32Fine}"); return 3; };
        }

        [Fact]
        public void PadLeadsToTheChosenDetailsDelegateWithItsCursorAndFine()
        {
            clskDebugMenu cMenu = newMenu();
            List<string> acCalls = new List<string>();
            cMenu.add("player", "pos", record(acCalls, "pos"));
            cMenu.add("camera", "fov", record(acCalls, "fov"));
            cMenu.add("player", "speed", record(acCalls, "speed"));

            press(cMenu, clskPad.P_RIGHT, clskPad.P_RIGHT);     // NONE -> CPU/GPU -> menu
            Assert.True(cMenu.isActive());
            // top entry 0 ("player"), open it, detail 1 ("speed"), edit mode
            press(cMenu, clskPad.P_DOWN, clskPad.P_RIGHT, clskPad.P_DOWN, clskPad.P_RIGHT);
            cMenu.renderDetail(4, 2);                           // the delegate answers 3 items
            press(cMenu, clskPad.P_DOWN);                       // edit cursor 0
            clskPeripheral.RS().cPadM.u32Beta = clskPad.P_L1;   // fine button held
            cMenu.renderDetail(4, 2);
            clskPeripheral.RS().cPadM.u32Beta = 0;

            // y moves below the title and the two top entries
            Assert.Equal(new[] { "speed 4,5 -1 1", "speed 4,5 0 10" }, acCalls);
        }

        [Fact]
        public void SubDropsTheDetailAndAnEmptiedTopEntryAndResetsTheCursors()
        {
            clskDebugMenu cMenu = newMenu();
            List<string> acCalls = new List<string>();
            cMenu.add("player", "pos", record(acCalls, "pos"));
            cMenu.add("player", "speed", record(acCalls, "speed"));
            cMenu.add("camera", "fov", record(acCalls, "fov"));
            press(cMenu, clskPad.P_RIGHT, clskPad.P_RIGHT, clskPad.P_DOWN, clskPad.P_DOWN, clskPad.P_RIGHT, clskPad.P_RIGHT);

            cMenu.sub("camera", "fov");
            cMenu.renderDetail(4, 2);                           // no detail open any more
            cMenu.sub("player", "pos");
            press(cMenu, clskPad.P_DOWN, clskPad.P_RIGHT, clskPad.P_RIGHT);
            cMenu.renderDetail(4, 2);

            Assert.Equal(new[] { "speed 4,4 -1 1" }, acCalls);
        }
    }
}
