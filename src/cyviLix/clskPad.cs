/*
 * Polls one XNA gamepad per frame through update(). Each call first moves the previous frame's
 * held mask into the old mask and zeroes everything. It then rebuilds the held mask from buttons,
 * D-pad, triggers and sticks, and derives the repeat, trigger and release masks by comparing the
 * old and new masks. Rumble requests only store frame counts and forces; update() counts them down
 * and sends them to the pad. mergeButton reads another instance's masks, so call it after both
 * pads have run update() for the frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace cyviLix
{
    public class clskPad
    {
        // ビットフラグ定義
        public const uint P_NULL= (0);   //!< ボタンなし
        /// <summary>
        /// Bit layout: face buttons use bits 0-3, shoulders 4-5, select/start 6-7, stick clicks
        /// 8-9, analog triggers 10-11, D-pad 16-19, left stick 24-27 and right stick 28-31; the
        /// declaration order below does not follow bit order.
        /// </summary>
        public const uint P_A	= (1 << 0);	//!< A Trg Oth . . . 
        public const uint P_B	= (1 << 1);	//!< B Trg Oth
        public const uint P_X	= (1 << 2);	//!< X Trg Oth 
        public const uint P_Y	= (1 << 3);	//!< Y Trg Oth 
        public const uint P_SL	= (1 << 6);	//!< SL Trg Oth 
        public const uint P_ST	= (1 << 7);	//!< ST Trg Oth 
        public const uint P_L1	= (1 << 4);	//!< L1 Trg Oth 
        public const uint P_R1	= (1 << 5);	//!< R1 Trg Oth 
        public const uint P_L2	= (1 << 10);	//!< L2 Trg Oth 
        public const uint P_R2	= (1 << 11);	//!< R2 Trg Oth 
        public const uint P_L3	= (1 << 8);	//!< L3 Trg Oth 
        public const uint P_R3	= (1 << 9);	//!< R3 Trg Oth 
        public const uint P_UP	= (1 << 16);	//!< UP Trg Oth 
        public const uint P_RIGHT= (1 << 18);	//!< RIGHT Trg Oth 
        public const uint P_DOWN= (1 << 17);	//!< DOWN Trg Oth 
        public const uint P_LEFT= (1 << 19);	//!< LEFT Trg Oth 
        public const uint P_A1_UP		= (1 << 24);	//!< 左スティック
        public const uint P_A1_RIGHT	= (1 << 26);	//!< 左スティック
        public const uint P_A1_DOWN	= (1 << 25);	//!< 左スティック
        public const uint P_A1_LEFT	= (1 << 27);	//!< 左スティック
        public const uint P_A2_UP		= (1 << 28);	//!< 右スティック
        public const uint P_A2_RIGHT	= (1 << 30);	//!< 右スティック
        public const uint P_A2_DOWN	= (1 << 29);	//!< 右スティック
        /// <summary>
        /// The u suffix is required because 1 &lt;&lt; 31 is a negative int constant, and C#
        /// rejects converting it to a uint constant.
        /// </summary>
        public const uint P_A2_LEFT	= (1u << 31);	//!< 右スティック

        /// <summary>
        /// The pad number is cast to PlayerIndex for both reading and rumble; the constructor
        /// always overwrites the -1.
        /// </summary>
        private int m_s32No = -1;

        private uint m_u32Beta;
        /// <summary>
        /// Written only by clear(), so it holds last frame's held mask until the next update().
        /// </summary>
        private uint m_u32Beta_old;
        private uint m_u32Trig;
        private uint m_u32Rep;
        private uint m_u32Rel;
        /// <summary>
        /// Counts consecutive updates in which the held mask did not change; repeat() uses it as
        /// the initial delay counter.
        /// </summary>
        private uint m_u32RepCnt;
        private uint m_u32LoopRepCnt;
        /// <summary>
        /// Counts consecutive updates with no bit held; it does not advance while disconnected or
        /// while the Guide is shown, because update() returns before reaching it.
        /// </summary>
        private uint m_u32UnInputFrame;

        /// <summary>
        /// Starting at -1 (above -10) makes updateVib send zero force for a few frames after
        /// start-up, until the counter reaches -10.
        /// </summary>
        private int m_s32VibFrameL = -1;
        private int m_s32VibFrameR = -1;
        private float m_f32VibForceL;
        private float m_f32VibForceR;

        private Vector2 m_sL1;
        private float m_f32L2;
        private Vector2 m_sR1;
        private float m_f32R2;

        private bool m_bConnect;
        /// <summary>
        /// Dead zone compared strictly, so a stick at exactly 0.1 sets no direction bit.
        /// </summary>
        private float m_f32AnalogPlay = 0.1f;

        private uint m_u32RepeatCountSetting = 10;
        private uint m_u32LoopRepeatCountSetting = 2;

        public int s32No { get { return m_s32No; } private set { m_s32No = value; } }
        public bool bConnect { get { return m_bConnect; } private set { m_bConnect = value; } }
        public uint u32Beta { get { return m_u32Beta; } set { m_u32Beta = value; } }
        public uint u32Beta_old { get { return m_u32Beta_old; } set { m_u32Beta_old = value; } }
        public uint u32Trig { get { return m_u32Trig; } set { m_u32Trig = value; } }
        public uint u32Rep { get { return m_u32Rep; } set { m_u32Rep = value; } }
        public uint u32Rel { get { return m_u32Rel; } set { m_u32Rel = value; } }

        public Vector2 sL1 { get { return m_sL1; } set { m_sL1 = value; } }
        public float sL1X { get { return m_sL1.X; } set { m_sL1.X = value; } }
        public float sL1Y { get { return m_sL1.Y; } set { m_sL1.Y = value; } }
        public float f32L2 { get { return m_f32L2; } set { m_f32L2 = value; } }
        public Vector2 sR1 { get { return m_sR1; } set { m_sR1 = value; } }
        public float sR1X { get { return m_sR1.X; } set { m_sR1.X = value; } }
        public float sR1Y { get { return m_sR1.Y; } set { m_sR1.Y = value; } }
        public float f32R2 { get { return m_f32R2; } set { m_f32R2 = value; } }
        public float f32AnalogPlay { get { return m_f32AnalogPlay; } set { m_f32AnalogPlay = value; } }

        public uint u32RepeatCountSetting { get { return m_u32RepeatCountSetting; } set { m_u32RepeatCountSetting = value;} }
        public uint u32LoopRepeatCountSetting { get { return m_u32LoopRepeatCountSetting; } set { m_u32LoopRepeatCountSetting = value; } }
        public uint u32RepCnt { get { return m_u32RepCnt; } }
        public uint u32LoopRepCnt { get { return m_u32LoopRepCnt; } }
        public uint u32UnInputFrame { get { return m_u32UnInputFrame; } set { m_u32UnInputFrame = value; } }
        

        public clskPad(int s32PadNoI)
        {
            m_s32No = s32PadNoI;
        }

        /// <summary>
        /// Running it twice in one frame would copy a zeroed mask into the old mask and lose the
        /// previous frame; repeat and idle counters are deliberately left alone.
        /// </summary>
        public void clear()
        {
            m_u32Beta_old = m_u32Beta;
            m_u32Beta = 0;
            m_u32Trig = 0;
            m_u32Rep = 0;
            m_u32Rel = 0;

            m_sL1.X = 0;
            m_sL1.Y = 0;
            m_f32L2 = 0;
            m_sR1.X = 0;
            m_sR1.Y = 0;
            m_f32R2 = 0;
        }

        /// <summary>
        /// The force holds for that many update() calls, then drops to zero.
        /// </summary>
        public void setVibL(int s32FrameI, float f32ForceI)
        { m_s32VibFrameL = s32FrameI; m_f32VibForceL = f32ForceI; }

        public void setVibR(int s32FrameI, float f32ForceI)
        { m_s32VibFrameR = s32FrameI; m_f32VibForceR = f32ForceI; }

        public void setVibLR(int s32FrameI, float f32ForceI)
        { m_s32VibFrameL = m_s32VibFrameR = s32FrameI; m_f32VibForceL = m_f32VibForceR = f32ForceI; }

        public void setVibLR(int s32FrameLI, float f32ForceLI, int s32FrameRI, float f32ForceRI)
        {
            m_s32VibFrameL = s32FrameLI; m_f32VibForceL = f32ForceLI;
            m_s32VibFrameR = s32FrameRI; m_f32VibForceR = f32ForceRI;
        }

        /// <summary>
        /// Returns false only when the pad is disconnected; with the Guide open it returns true but
        /// leaves all masks and analog values zero.
        /// </summary>
        public bool update()
        {
            GamePadState state = GamePad.GetState((PlayerIndex)m_s32No);

            clear();
            // The assignment inside the condition records connection state before the early
            // return; clear() has already run, so a disconnected pad reports nothing held.
            if (!(m_bConnect = state.IsConnected)) { return false; }

            // Rumble keeps counting down even while the Guide is visible, because this runs before
            // that check.
            updateVib(); // 振動更新

            if (Guide.IsVisible) { return true; }

            if (state.Buttons.A == ButtonState.Pressed)			{ clskMisc.setBit(ref m_u32Beta,P_A); }
            if (state.Buttons.B == ButtonState.Pressed)			{ clskMisc.setBit(ref m_u32Beta,P_B); }
            if (state.Buttons.X == ButtonState.Pressed)			{ clskMisc.setBit(ref m_u32Beta,P_X); }
            if (state.Buttons.Y == ButtonState.Pressed)			{ clskMisc.setBit(ref m_u32Beta,P_Y); }
            if (state.Buttons.Start == ButtonState.Pressed)		{ clskMisc.setBit(ref m_u32Beta,P_ST); }
            if (state.Buttons.Back == ButtonState.Pressed)		{ clskMisc.setBit(ref m_u32Beta,P_SL); }
            if (state.DPad.Up == ButtonState.Pressed)			{ clskMisc.setBit(ref m_u32Beta,P_UP); }
            if (state.DPad.Right == ButtonState.Pressed)		{ clskMisc.setBit(ref m_u32Beta,P_RIGHT); }
            if (state.DPad.Down == ButtonState.Pressed)			{ clskMisc.setBit(ref m_u32Beta,P_DOWN); }
            if (state.DPad.Left == ButtonState.Pressed)			{ clskMisc.setBit(ref m_u32Beta,P_LEFT); }
            m_sL1.X = state.ThumbSticks.Left.X;
            // Y is negated so that up is negative and down is positive; that is why a positive Y
            // sets the DOWN bit below.
            m_sL1.Y = -state.ThumbSticks.Left.Y;
            m_f32L2 = state.Triggers.Left;
            m_sR1.X = state.ThumbSticks.Right.X;
            m_sR1.Y = -state.ThumbSticks.Right.Y;
            m_f32R2 = state.Triggers.Right;
            if (state.Buttons.LeftShoulder == ButtonState.Pressed) { clskMisc.setBit(ref m_u32Beta, P_L1); }
            // Triggers run 0 to 1; with the default 0.1 a trigger at 0.3 sets P_L2 and one at 0.1
            // does not.
            if (m_f32AnalogPlay < Math.Abs(m_f32L2)) { clskMisc.setBit(ref m_u32Beta, P_L2); }
            if (state.Buttons.LeftStick == ButtonState.Pressed)	{ clskMisc.setBit(ref m_u32Beta,P_L3); }
            if (state.Buttons.RightShoulder == ButtonState.Pressed) { clskMisc.setBit(ref m_u32Beta, P_R1); }
            if (m_f32AnalogPlay < Math.Abs(m_f32R2)) { clskMisc.setBit(ref m_u32Beta, P_R2); }
            if (state.Buttons.RightStick == ButtonState.Pressed) { clskMisc.setBit(ref m_u32Beta, P_R3); }
            // Example: a left stick X of 0.3 sets P_A1_RIGHT, -0.5 sets P_A1_LEFT, and -0.05 sets
            // neither.
            if (m_f32AnalogPlay < m_sL1.X) { clskMisc.setBit(ref m_u32Beta, P_A1_RIGHT); }
            if (m_sL1.X < -m_f32AnalogPlay) { clskMisc.setBit(ref m_u32Beta, P_A1_LEFT); }
            if (m_f32AnalogPlay < m_sL1.Y) { clskMisc.setBit(ref m_u32Beta, P_A1_DOWN); }
            if (m_sL1.Y < -m_f32AnalogPlay) { clskMisc.setBit(ref m_u32Beta, P_A1_UP); }
            if (m_f32AnalogPlay < m_sR1.X) { clskMisc.setBit(ref m_u32Beta, P_A2_RIGHT); }
            if (m_sR1.X < -m_f32AnalogPlay) { clskMisc.setBit(ref m_u32Beta, P_A2_LEFT); }
            if (m_f32AnalogPlay < m_sR1.Y) { clskMisc.setBit(ref m_u32Beta, P_A2_DOWN); }
            if (m_sR1.Y < -m_f32AnalogPlay) { clskMisc.setBit(ref m_u32Beta, P_A2_UP); }

            if (m_u32Beta == 0) { ++m_u32UnInputFrame; }
            else { m_u32UnInputFrame = 0; }

            // Must follow the mask build, since repeat() compares the finished mask with the old
            // one.
            repeat(m_u32Beta_old);

            m_u32Trig = clskMisc.getTrigBit(m_u32Beta_old, m_u32Beta);
            m_u32Rel = clskMisc.getDownBit(m_u32Beta_old, m_u32Beta);

            return true;
        }

        /// <summary>
        /// Any nonzero analog value from the other pad replaces this pad's value, so the other pad
        /// wins whenever both are deflected. The masks are combined with OR.
        /// </summary>
        public void mergeButton(clskPad cPadI)
        {
            m_u32Beta |= cPadI.m_u32Beta;
            m_u32Trig |= cPadI.m_u32Trig;
            m_u32Rel |= cPadI.m_u32Rel;
            m_u32Rep |= cPadI.m_u32Rep;

            if (cPadI.m_sL1.X != 0) { m_sL1.X = cPadI.m_sL1.X; }
            if (cPadI.m_sL1.Y != 0) { m_sL1.Y = cPadI.m_sL1.Y; }
            if (cPadI.m_sR1.X != 0) { m_sR1.X = cPadI.m_sR1.X; }
            if (cPadI.m_sR1.Y != 0) { m_sR1.Y = cPadI.m_sR1.Y; }
            if (cPadI.m_f32L2 != 0) { m_f32L2 = cPadI.m_f32L2; }
            if (cPadI.m_f32R2 != 0) { m_f32R2 = cPadI.m_f32R2; }
        }

        public bool beta(uint u32Pad) { return clskMisc.checkBit_b(m_u32Beta, u32Pad); }
        public bool trig(uint u32Pad) { return clskMisc.checkBit_b(m_u32Trig, u32Pad); }
        public bool rel(uint u32Pad) { return clskMisc.checkBit_b(m_u32Rel, u32Pad); }
        public bool rep(uint u32Pad) { return clskMisc.checkBit_b(m_u32Rep, u32Pad); }

        /*-------------------------------------------------------------------
		 * @brief リピート処理を行う
		-------------------------------------------------------------------*/
        public void repeat(uint u32OldBetaI)
		{
            // With the defaults 10 and 2, holding an unchanged mask sets the repeat mask on the
            // first unchanged frame (count 1). After that it fires at counts 13, 16, 19 and so on,
            // once every three frames. The whole old mask is copied, so every held button repeats
            // together.
            if (m_u32Beta == u32OldBetaI)
            {
                if ((++m_u32RepCnt) > m_u32RepeatCountSetting)
                {
                    if ((++m_u32LoopRepCnt) > m_u32LoopRepeatCountSetting)
                    {
                        m_u32LoopRepCnt = 0;
                        m_u32Rep = u32OldBetaI;
                    }
                }
                else if (m_u32RepCnt == 1)
                {
                    m_u32Rep = u32OldBetaI;
                }
            }
            else
            {
                // Any change in any bit restarts the delay for all held buttons.
                m_u32RepCnt = m_u32LoopRepCnt = 0;
            }
		}

        /*-------------------------------------------------------------------
		 * @brief バイブレーションを更新 
		-------------------------------------------------------------------*/
		private void updateVib()
		{
            // Tracks whether either side is still counting, so SetVibration is sent only while
            // needed.
            bool bUpdateI = false;

            // 左
            if (-10 < m_s32VibFrameL)
            {
                bUpdateI = true;
                // Post-decrement compares the value before decrement. Example: setVibL(3, 0.5)
                // keeps force 0.5 for counter values 3, 2 and 1. At 0 the force becomes zero, and
                // that zero is sent until the counter falls to -10.
                if ((m_s32VibFrameL--) <= 0) { m_f32VibForceL = 0; }
            }

            // 右
			if (-10 < m_s32VibFrameR)
            {
                bUpdateI = true;
				if ((m_s32VibFrameR--) <= 0) { m_f32VibForceR = 0; }
			}

            // Both motors are always sent together, so the side that is not counting is sent at
            // its last stored force.
            if (bUpdateI) { GamePad.SetVibration((PlayerIndex)m_s32No, m_f32VibForceL, m_f32VibForceR); }
		}
    }
}
