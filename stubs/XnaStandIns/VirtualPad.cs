// Stand-in for the Xbox 360 pad, which these machines lack: a virtual game controller attached
// through SDL's virtual-joystick API in the SDL2 that MonoGame has loaded, so that MonoGame reports
// a connected GamePad 0. Each update it holds what the keyboard (README, "Keyboard") and Held press;
// the game's GamePad.GetState sees it in the same update.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Input
{
    public class VirtualPad : GameComponent
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SDL_VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
        }

        private const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] private static extern int SDL_JoystickAttachVirtualEx(ref SDL_VirtualJoystickDesc desc);
        [DllImport(SDL)] private static extern IntPtr SDL_JoystickOpen(int device_index);
        [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] private static extern void SDL_JoystickUpdate();

        // SDL's game controller buttons in their index order, SDL_CONTROLLER_BUTTON_A to DPAD_RIGHT.
        private static readonly Buttons[] t_eButtons = {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        private static readonly (Keys, Buttons)[] t_sKeyMap = {
            (Keys.Left, Buttons.LeftThumbstickLeft), (Keys.Right, Buttons.LeftThumbstickRight),
            (Keys.Up, Buttons.LeftThumbstickUp), (Keys.Down, Buttons.LeftThumbstickDown),
            (Keys.A, Buttons.RightThumbstickLeft), (Keys.D, Buttons.RightThumbstickRight),
            (Keys.W, Buttons.RightThumbstickUp), (Keys.S, Buttons.RightThumbstickDown),
            (Keys.J, Buttons.DPadLeft), (Keys.L, Buttons.DPadRight), (Keys.I, Buttons.DPadUp), (Keys.K, Buttons.DPadDown),
            (Keys.Z, Buttons.A), (Keys.X, Buttons.B), (Keys.C, Buttons.X), (Keys.V, Buttons.Y),
            (Keys.Enter, Buttons.Start), (Keys.Back, Buttons.Back),
            (Keys.Q, Buttons.LeftShoulder), (Keys.E, Buttons.RightShoulder),
            (Keys.D1, Buttons.LeftTrigger), (Keys.D3, Buttons.RightTrigger),
            (Keys.LeftShift, Buttons.LeftStick), (Keys.RightShift, Buttons.RightStick) };

        private readonly IntPtr m_pJoystick;

        /// <summary>
        /// Buttons held besides the keyboard's (for tests); a stick direction or a trigger is pressed fully.
        /// </summary>
        public Buttons Held;

        public VirtualPad(Game game) : base(game)
        {
            // Attached now, so MonoGame opens it on the device-added event it reads before Initialize.
            var desc = new SDL_VirtualJoystickDesc { version = 1, type = 1, naxes = 6, nbuttons = (ushort)t_eButtons.Length };
            m_pJoystick = SDL_JoystickOpen(SDL_JoystickAttachVirtualEx(ref desc));
            UpdateOrder = int.MinValue;
        }

        public override void Update(GameTime gameTime)
        {
            Buttons held = Held;
            KeyboardState keys = Keyboard.GetState();
            foreach (var (key, button) in t_sKeyMap)
                if (keys.IsKeyDown(key)) { held |= button; }
            for (int i = 0; i < t_eButtons.Length; i++)
                SDL_JoystickSetVirtualButton(m_pJoystick, i, (byte)((held & t_eButtons[i]) != 0 ? 1 : 0));
            // SDL's axes in order: left X, left Y, right X, right Y (down is positive), left and right trigger.
            setAxis(0, held, Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight);
            setAxis(1, held, Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown);
            setAxis(2, held, Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight);
            setAxis(3, held, Buttons.RightThumbstickUp, Buttons.RightThumbstickDown);
            // A trigger rests at the axis minimum.
            SDL_JoystickSetVirtualAxis(m_pJoystick, 4, (held & Buttons.LeftTrigger) != 0 ? short.MaxValue : short.MinValue);
            SDL_JoystickSetVirtualAxis(m_pJoystick, 5, (held & Buttons.RightTrigger) != 0 ? short.MaxValue : short.MinValue);
            // Moves the new state into the joystick now rather than at SDL's next event pump.
            SDL_JoystickUpdate();
        }

        private void setAxis(int axis, Buttons held, Buttons minus, Buttons plus)
        {
            SDL_JoystickSetVirtualAxis(m_pJoystick, axis, (held & plus) != 0 ? short.MaxValue : (held & minus) != 0 ? short.MinValue : (short)0);
        }
    }
}
