using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using cyviLix;
using Microsoft.Xna.Framework;
using Xunit;

namespace aVoxelAct.Tests
{
    public class DebugMenuTests
    {
        // The menu is a clskLikeTask, whose constructor reads clskSys.RS().cGraphicsDevice. With no game in this
        // process a clskSys without a device stands in (no window). The menu reads the pad from a new clskPeripheral.
        private static clskDebugMenu newMenu()
        {
            if (clskSys.RS() == null)
            {
                clskSys cSys = (clskSys)RuntimeHelpers.GetUninitializedObject(typeof(clskSys));
                typeof(clskSys).GetField("m_cGraphics", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(cSys, RuntimeHelpers.GetUninitializedObject(typeof(GraphicsDeviceManager)));
                typeof(clskSys).GetField("tSingletonInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, cSys);
            }
            new clskPeripheral();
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
