/*
 * Shows lines of coloured debug text at a fixed spot and fades them out over a given number of
 * seconds, after which the task removes itself.
 */
using Microsoft.Xna.Framework;
using cyviLix;


namespace cyviLix
{
    public class clskDebugString : clskLikeTask_DrawableGameComponent
    {
        string[] m_cMessage;
        Color m_sColor;
        float m_f32Alpha1, m_f32Alpha;
        int m_s32x, m_s32y;

        public clskDebugString(int s32x, int s32y, float f32Sec, Color sColor, params string[] cMessage)
            : base(1999999999, 1999999999)
        {
            m_s32x = s32x;
            m_s32y = s32y;
            // Alpha step at 60 Hz: 2 seconds gives 255 / 120 = 2.125, scaled in each Update by
            // f32Elapsed1_update.
            m_f32Alpha1 = 255f / (f32Sec * 60f);
            m_f32Alpha = 255f;
            m_sColor = sColor;
            m_cMessage = cMessage;
        }

        public override sealed void Update(GameTime cGameTimeI)
        {
            m_f32Alpha -= m_f32Alpha1 * m_rcSys.f32Elapsed1_update;

            if (m_f32Alpha <= 0)
            {
                remove();
            }
            base.Update(cGameTimeI);
        }
        public override sealed void  Draw(GameTime cGameTimeI)
        {
            clskMisc.DPC(new Color(m_sColor.R / 255f, m_sColor.G / 255f, m_sColor.B / 255f, m_f32Alpha / 255));
            for (int i = 0; i < m_cMessage.Length; i++)
            {
                // Each message line is drawn one row lower (y + i) in the units DP uses.
                clskMisc.DP(m_s32x, m_s32y + i, m_cMessage[i]);
            }
            base.Draw(cGameTimeI);
        }

    }
}//end of cyviLix
