/*
 * Static helpers shared across the game: clamping and min/max on IComparable values, bit-flag
 * arithmetic on uint masks, console logging and soft assertions, a 16-entry color palette,
 * projection of points through the camera's matrix, and queued text drawing. The constructor
 * stores the Game and camera in static fields, so it must run before the projection methods or
 * LoadContent_DP. LoadContent_DP loads both fonts and keeps the SpriteBatch. GP and GP2 queue
 * formatted messages with the current tint, rotation and scale, and renderGp draws the queue in
 * one batch, empties it and then calls the optional delegate.
 */
#define KOS_DEBUG

using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace cyviLix
{
    public class clskMisc
    {
        /// <summary>
        /// These are static, so every helper reads the same Game and camera no matter which
        /// instance set them; each new instance overwrites them.
        /// </summary>
        static Game m_cGame;
        static clskCamera m_rcCamera;
        static clskSys t_rcSys;
        static GraphicsDevice t_rcGraphicsDevice;
        static clskRender2d t_rcRender2d;
        /// <summary>
        /// Assigned in LoadContent_DP; renderDp and renderGp both draw through it, so that call
        /// must come first.
        /// </summary>
        static SpriteBatch m_tcSpriteBatch;

        public clskMisc(Game cGameI)
        {
            m_cGame = cGameI;

            m_rcCamera = clskCamera.RS();
        }

        // comparable where--------------------------------------------------
        static public T max<T>(T a, T b) where T : IComparable
        {
            // On a tie (CompareTo returns 0) b is returned, so max(3, 3) yields the second
            // argument.
            if (a.CompareTo(b) <= 0)
            {
                return (b);
            }
            else
            {
                return (a);
            }
        }

        static public void max<T>(ref T a, T b) where T : IComparable
        {
            // Keeps a only when it is strictly greater, so a tie assigns b.
            a = (0 < a.CompareTo(b)) ? (a) : (b);
        }

        static public T min<T>(T a, T b) where T : IComparable
        {
            // Ties return a, the reverse of max, so min and max of two equal values return
            // different arguments.
            if (a.CompareTo(b) <= 0)
            {
                return (a);
            }
            else
            {
                return (b);
            }
        }

        static public void min<T>(ref T a, T b) where T : IComparable
        {
            // Replaces a only when it is strictly greater than b; a tie leaves a unchanged.
            a = (0 < a.CompareTo(b)) ? (b) : (a);
        }

        // リミット
        static public bool limit<T>(ref T a, T max) where T : IComparable
        {
            // Clamps the upper end only, and the result reports whether a changed: a = 12 with max
            // = 10 gives a = 10 and true.
            if (0 < a.CompareTo(max))
            {
                a = max;
                return true;
            }

            return false;
        }

        static public bool limit<T>(ref T a, T min, T max) where T : IComparable
        {
            // Max is tested before min, so if min exceeds max, a value above max ends at max and a
            // value below min ends at min; true means a was clamped.
            if (0 < a.CompareTo(max))
            {
                a = max;
                return true;
            }

            if (a.CompareTo(min) < 0)
            {
                a = min;
                return true;
            }

            return false;
        }



        // リミット(ループ版)
        static public bool limitLoop<T>(ref T a, T min, T max) where T : IComparable
        {

            // Wraps to the opposite bound rather than taking a remainder: with min 0 and max 3, a
            // = 4 becomes 0, a = 7 also becomes 0, and a = -1 becomes 3.
            if (0 < a.CompareTo(max))
            {
                a = min;
                return true;
            }


            if (a.CompareTo(min) < 0)
            {
                a = max;
                return true;
            }

            return false;
        }


        // リミット最低値
        static public bool limitMin<T>(ref T a, T min) where T : IComparable
        {
            // Clamps the lower end only: a = -2 with min 0 becomes 0 and returns true, while a
            // value equal to min is left alone.
            if (a.CompareTo(min) < 0)
            {
                a = min;
                return true;
            }

            return false;
        }


        // リミット最高値
        static public bool limitMax<T>(ref T a, T max) where T : IComparable
        {
            // Uses the same test as the one-bound limit; a value equal to max is not changed and
            // returns false.
            if (0 < a.CompareTo(max))
            {
                a = max;
                return true;
            }

            return false;
        }


        //--------------------------------------------------
        // 目的    : OR
        // 引数    : 
        //	uint ra		作業先変数参照
        //	uint b		作業内容
        //--------------------------------------------------
        static public void setBit(ref uint ra, uint b)
        {
            // ORs the bits of b into the referenced variable in place.
            ra |= (b);
        }
        /// <summary>
        /// Value form: returns a with the bits of b set and leaves the caller's variable untouched.
        /// </summary>
        static public uint setBit(uint a, uint b)
        {
            a |= (b);

            return (a);
        }


        //--------------------------------------------------
        // 目的    : OR
        // 引数    : 
        //	uint ra		作業先変数参照
        //	uint m		作業内容
        //	uint b		作業内容
        //--------------------------------------------------
        static public void setMaskBit(ref uint ra, uint m, uint b)
        {
            // Parsed as (ra & ~m) | b, so the bits in m are cleared and then b is ORed in: ra
            // 0xFF, m 0x0F, b 0x05 gives 0xF5. Bits of b outside m are still set.
            ra = ra & (~m) | (b);
        }
        static public uint setMaskBit(uint a, uint m, uint b)
        {
            a = a & (~m) | (b);

            return (a);
        }


        //--------------------------------------------------
        // 目的    : OFF
        // 引数    : 
        //	uint ra		作業先変数参照
        //	uint b		作業内容
        //--------------------------------------------------
        static public void resetBit(ref uint ra, uint b)
        {
            // Clears every bit of b in the referenced variable: ra 0x0F with b 0x05 leaves 0x0A.
            ra &= (~(b));
        }
        static public uint resetBit(uint a, uint b)
        {
            a &= (~(b));

            return (a);
        }


        //--------------------------------------------------
        // 目的    : AND
        // 引数    : 
        //	uint a		作業先変数
        //	uint b		作業内容
        //--------------------------------------------------
        static public uint checkBit(uint a, uint b)
        {
            // Returns the overlapping bits themselves rather than a bool, so callers compare the
            // result against zero or a mask.
            return (a & b);
        }


        //--------------------------------------------------
        // 目的    : ビットチェック
        // 引数    : 
        //	uint a		作業先変数
        //	uint b		作業内容
        //--------------------------------------------------
        static public bool checkBit_b(uint a, uint b)
        {
            // True when at least one bit of b is set in a: a 0x05 with b 0x06 gives true.
            return (!(((a & b) == 0) == true));
        }


        //--------------------------------------------------
        // 目的    : ビットチェック
        // 引数    : 
        //	uint a		作業先変数
        //	uint b		作業内容
        //--------------------------------------------------
        static public bool checkBits_b(uint a, uint b)
        {
            // True only when every bit of b is set in a, so a 0x05 with b 0x06 gives false. An
            // empty mask (b = 0) always yields true.
            return ((a & b) == b);
        }


        //--------------------------------------------------
        // 目的    : ビット個数をオーバーしているかチェックする
        // 引数    : 
        //	uint a		作業先変数
        //	uint b		作業内容
        //--------------------------------------------------
        static public bool checkOverBits(uint a, uint b)
        {
            // a & b can never exceed b numerically, so this is true exactly when all bits of b are
            // present, the same result as checkBits_b.
            return ((a & b) >= b);
        }


        //--------------------------------------------------
        // 目的    : 排他的論理 
        // 引数    : 
        //	uint ra		作業先変数参照
        //	uint b		作業内容
        //--------------------------------------------------
        static public void xorBit(ref uint ra, uint b)
        {
            // Toggles the bits of b in place.
            ra ^= (b);
        }


        //--------------------------------------------------
        // 目的    : 状態変化の立ち上がりビットを取得する 
        // 引数    : 
        //	uint a		作業先変数
        //	uint b		作業内容
        //--------------------------------------------------
        static public uint getTrigBit(uint a, uint b)
        {
            // Takes a as the previous state and b as the current one, and keeps bits set in b but
            // not in a: a 0b0110 with b 0b0011 gives 0b0001.
            return ((a ^ b) & b);
        }


        //--------------------------------------------------
        // 目的    : 状態変化の立ち下がりビットを取得する 
        // 引数    : 
        //	uint a		作業先変数
        //	uint b		作業内容
        //--------------------------------------------------
        static public uint getDownBit(uint a, uint b)
        {
            // Keeps bits set in a but cleared in b; the same example, a 0b0110 with b 0b0011,
            // gives 0b0100.
            return ((a ^ b) & a);
        }

        //--------------------------------------------------
        static public void OR(string format, params object[] args)
        {
            // Formats with the standard composite syntax and writes without a newline; OR2 adds a
            // trailing newline.
            string s = String.Format(format, args);
            Console.Write("{0}", s);
        }
        static public void OR2(string format, params object[] args)
        {
            String s = String.Format(format, args);
            Console.Write("{0}\n", s);
        }

        //--------------------------------------------------
        static public void SUPER_ASSERT(bool bI, uint u32UniI, string format, params object[] args)
        {
            // Only reports: when the condition is false it prints and returns, so execution
            // continues.
            if (bI == false)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // Placeholders are filled by plain text replacement, so only bare forms such
                    // as {0} are replaced; a placeholder with a format specifier such as {0:X}
                    // stays as written.
                    format = format.Replace("{" + i.ToString() + "}", Convert.ToString(args[i]));
                }
                // The identifying number is printed in lowercase hexadecimal, so 255 appears as
                // [0xff].
                Console.Write("■■■■SUPER ASSERT■■■■ [0x{0}]\n{1}\r\n", Convert.ToString(u32UniI, 16), format);
            }
        }

        //--------------------------------------------------
        static public void SUPER_WARNING(bool bI, uint u32UniI, string format, params object[] args)
        {
            if (bI == false)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    format = format.Replace("{" + i.ToString() + "}", Convert.ToString(args[i]));
                }
                // Same substitution and output as SUPER_ASSERT, under a warning banner.
                Console.Write("□□□□SUPER WARNING□□□□ [0x{0}]\n{1}\r\n", Convert.ToString(u32UniI, 16), format);
            }
        }


        //--------------------------------------------------
        static public Color getColor(int s32Cnt)
        {
            // The palette holds 16 entries, and the array is built again on each call.
            Color[] sColor = {	Color.White,	Color.Black,	Color.Gray,		Color.Silver,	Color.Red,
						        Color.Orange,	Color.Brown,	Color.Maroon,	Color.Purple,	Color.Fuchsia,
						        Color.Green,	Color.Olive,	Color.Yellow,	Color.Navy,		Color.Teal,
						        Color.Aqua };

            // Masking with Length - 1 wraps any index into 0..15, which works because 16 is a
            // power of two: 17 selects Black and -1 selects Aqua.
            return (sColor[(s32Cnt & (sColor.Length - 1))]);
        }

        //--------------------------------------------------
        static public Color getColor(int s32Cnt, byte bAlpha)
        {
            Color sColor = getColor(s32Cnt);
            // Keeps the palette color's RGB and replaces only the alpha byte.
            sColor = new Color(sColor.R, sColor.G, sColor.B, bAlpha);

            return (sColor);
        }

        //--------------------------------------------------
        static public Vector4 getColor4(int s32Cnt)
        {
            Color cColor = getColor(s32Cnt);

            // Each byte channel is divided by 255 to give floats from 0 to 1, so Red becomes (1,
            // 0, 0, 1).
            Vector4 tVec4 = new Vector4(cColor.R / 255.0f,
                                        cColor.G / 255.0f,
                                        cColor.B / 255.0f,
                                        cColor.A / 255.0f);
            return (tVec4);
        }

        //--------------------------------------------------
        static public Vector4 getColor4(int s32Cnt, byte bAlpha)
        {
            Color cColor = getColor(s32Cnt);

            // Alpha comes from the byte argument scaled to 0..1, so 128 gives about 0.502.
            Vector4 tVec4 = new Vector4(cColor.R / 255.0f,
                                        cColor.G / 255.0f,
                                        cColor.B / 255.0f,
                                        bAlpha / 255.0f);
            return (tVec4);
        }

        //--------------------------------------------------
        static public Vector4 getColor4(int s32Cnt, float f32Alpha)
        {
            Color cColor = getColor(s32Cnt);

            // The float alpha is used as given, with no scaling or clamping.
            Vector4 tVec4 = new Vector4(cColor.R / 255.0f,
                                        cColor.G / 255.0f,
                                        cColor.B / 255.0f,
                                        f32Alpha);
            return (tVec4);
        }


        //--------------------------------------------------
        // clip座標を取得
        //--------------------------------------------------
        static public void get3d2Clip(ref Vector3 orsPos3d, ref Vector3 rsOut3d)
        {
            // W is set to 1 so the point is treated as a position and picks up the matrix's
            // translation.
            Vector4 tInVec4 = new Vector4(orsPos3d.X, orsPos3d.Y, orsPos3d.Z, 1.0f);

            Vector4 tOutVec4;
            // Uses the combined matrix of the camera cached by the constructor.
            Vector4.Transform(ref tInVec4, ref m_rcCamera.m_sViewPersMtx, out tOutVec4);

            // Perspective divide: x, y and z are scaled by 1/W.
            float f32Iw = 1.0f / tOutVec4.W;

            rsOut3d.X = tOutVec4.X * f32Iw;
            rsOut3d.Y = tOutVec4.Y * f32Iw;
            rsOut3d.Z = tOutVec4.Z * f32Iw;
        }


        //--------------------------------------------------
        // clip座標を取得
        //--------------------------------------------------
        static public bool get3d2Clip(ref Vector3 orsPos3d, float f32Range)
        {
            Vector4 tInVec4 = new Vector4(orsPos3d.X, orsPos3d.Y, orsPos3d.Z, 1.0f);

            Vector4 tOutVec4;
            Vector4.Transform(ref tInVec4, ref m_rcCamera.m_sViewPersMtx, out tOutVec4);

            float f32Iw = 1.0f / tOutVec4.W;

            Vector3 tOut3d;
            tOut3d.X = tOutVec4.X * f32Iw;
            tOut3d.Y = tOutVec4.Y * f32Iw;
            tOut3d.Z = tOutVec4.Z * f32Iw;

            // The point counts as inside only when all three coordinates lie within plus or minus
            // f32Range; with a range of 1, a point at x = 1.2 returns false.
            if ((tOut3d.X < -f32Range) || (f32Range < tOut3d.X) ||
                (tOut3d.Y < -f32Range) || (f32Range < tOut3d.Y) ||
                (tOut3d.Z < -f32Range) || (f32Range < tOut3d.Z))
            {
                return (false);
            }

            return (true);
        }


        //--------------------------------------------------
        // 2dclip
        //--------------------------------------------------
        static public void get2d2Clip(ref Vector3 orsPos3d, ref Vector3 rsOut3d)
        {
            Vector4 tInVec4 = new Vector4(orsPos3d.X, orsPos3d.Y, orsPos3d.Z, 1.0f);

            Vector4 tOutVec4;
            Vector4.Transform(ref tInVec4, ref m_rcCamera.m_sViewPersMtx, out tOutVec4);

            float f32Iw = 1.0f / tOutVec4.W;

            rsOut3d.X = tOutVec4.X * f32Iw;
            rsOut3d.Y = tOutVec4.Y * f32Iw;
            // Z is dropped, so the result lies in the plane.
            rsOut3d.Z = 0;
        }


        //--------------------------------------------------
        // 2dclip
        //--------------------------------------------------
        static public bool get2d2Clip(ref Vector3 orsPos3d, float f32RangeX, float f32RangeY)
        {
            Vector4 tInVec4 = new Vector4(orsPos3d.X, orsPos3d.Y, orsPos3d.Z, 1.0f);

            Vector4 tOutVec4;
            Vector4.Transform(ref tInVec4, ref m_rcCamera.m_sViewPersMtx, out tOutVec4);

            float f32Iw = 1.0f / tOutVec4.W;

            Vector3 tOut3d = new Vector3();
            tOut3d.X = tOutVec4.X * f32Iw;
            tOut3d.Y = tOutVec4.Y * f32Iw;

            // Only X and Y are tested, each against its own range; depth is not checked.
            if ((tOut3d.X < -f32RangeX) || (f32RangeX < tOut3d.X) ||
                (tOut3d.Y < -f32RangeY) || (f32RangeY < tOut3d.Y))
            {
                return (false);
            }

            return (true);
        }

        //--------------------------------------------------
        // screen2dを取得
        //--------------------------------------------------
        static public void get3d2Screen2d(ref Vector3 orsPos3d, ref Vector2 rsOut2d)
        {
            Vector4 tInVec4 = new Vector4(orsPos3d.X, orsPos3d.Y, orsPos3d.Z, 1.0f);

            Vector4 tOutVec4;
            Vector4.Transform(ref tInVec4, ref m_rcCamera.m_sViewPersMtx, out tOutVec4);

            // A negative W puts the point behind the viewer, so both coordinates are set to -10000
            // to land it far off screen.
            if (tOutVec4.W < 0)
            {
                rsOut2d.X = rsOut2d.Y = -10000.0f;
                return;
            }

            float f32Iw = 1.0f / tOutVec4.W;

            // Maps normalized x from -1..1 to 0..2*s32Width_h and flips y so that +1 is at the
            // top: (0, 0) lands at (s32Width_h, s32Height_h), and y = 1 gives 0.
            rsOut2d.X = (tOutVec4.X * f32Iw + 1.0f) * clskSys.s32Width_h;
            rsOut2d.Y = (1.0f - tOutVec4.Y * f32Iw) * clskSys.s32Height_h;
        }


        //--------------------------------------------------
        [Conditional("KOS_DEBUG")]
        static public void nop()
        {
        }

        /// <summary>
        /// Parameterless callback type used by methodDelegate_.
        /// </summary>
        public delegate void Delegate_();

        /// <summary>
        /// DIR___NONE is 0 and the four directions follow as 1 to 4, so DIR___MAX equals 5.
        /// </summary>
        public enum enmDir { DIR___NONE = 0, DIR___UP, DIR___DOWN, DIR___RIGHT, DIR___LEFT, DIR___MAX };


        //--------------------------------------------------
        // アプリ名
        //--------------------------------------------------
        static string m_cAppliName = "";
        static public string cAppliName
        {
            get { return (m_cAppliName); }
            set { ; }
        }


        //--------------------------------------------------
        // アプリバージョン
        //--------------------------------------------------
        static string m_cAppliVer = "";
        static float m_f32AppliVer = 0;
        static public float f32AppliVer
        {
            get { return (m_f32AppliVer); }
            set {
                m_f32AppliVer = value;
                // Setting the number also rebuilds its text form, so 1.5 gives "ver1.5";
                // float.ToString follows the current culture, so the decimal separator may differ.
                m_cAppliVer = "ver" + value.ToString(); 
            }
        }
        static public string cAppliNameVer
        {
            // Joins the name and the version text with a space, so an empty name leaves a leading
            // space.
            get { return (m_cAppliName + " " + m_cAppliVer); }
        }



        //--------------------------------------------------
        // Font_DpTime || Font_DpTask
        //--------------------------------------------------
        static SpriteFont m_tcFont_DP;

		/// <summary>
		/// Cell size in pixels for debug text, set by LoadContent_DP through setDpSize.
		/// </summary>
		static int m_s32FontWidht_Dp = 0;
		static int m_s32FontHeight_Dp = 0;

		static public int s32FontWidht_Dp 
		{
			get {return m_s32FontWidht_Dp;}
			set {m_s32FontWidht_Dp = value;}
		}
		static public int s32FontHeight_Dp 
		{
			get {return m_s32FontHeight_Dp;}
			set {m_s32FontHeight_Dp = value;}
		}

        //--------------------------------------------------
        // Font_GpTime || Font_GpTask
        //--------------------------------------------------
        static SpriteFont m_tcFont_GP;

        /// <summary>
        /// Cell size that GP multiplies grid coordinates by; it is set in LoadContent_DP and
        /// exposed read-only below.
        /// </summary>
        static int m_s32FontWidht_Gp = 0;
        static int m_s32FontHeight_Gp = 0;


        //--------------------------------------------------
        // initialize
        //--------------------------------------------------
        static public void LoadContent_DP(ref SpriteBatch spriteBatch)
        {
            // Needs m_cGame from the constructor; caches the system, device and 2D renderer
            // references.
            t_rcSys = clskSys.RS();

            t_rcGraphicsDevice = t_rcSys.cGraphicsDevice;

            t_rcRender2d = clskRender2d.RS();

            // The batch is kept for renderDp and renderGp, which begin and end it themselves.
            m_tcSpriteBatch = spriteBatch;

            //--------------------------------------------------
            m_tcFont_DP = m_cGame.Content.Load<SpriteFont>("FontDebug");

            // The cell size is 80% of the font's line spacing, truncated: a spacing of 20 gives
            // 16, used for both width and height.
            int s32Size = (int)(m_tcFont_DP.LineSpacing * 0.8f);

            setDpSize(s32Size, s32Size);


            //--------------------------------------------------
            m_tcFont_GP = m_cGame.Content.Load<SpriteFont>("FontGame");
            // The game font uses the same 80% rule.
            s32Size = (int)(m_tcFont_GP.LineSpacing * 0.8f);

            setGpSize(s32Size, s32Size);
        }


        //--------------------------------------------------
        // render
        //--------------------------------------------------
        [Conditional("TRACE")]
        static public void DP(int s32xI, int s32yI, string format, params object[] args)
        {
            // Calls are emitted only where TRACE is defined at the call site, and the body does
            // nothing.
            ;
        }

        [Conditional("TRACE")]
        static public void DP2(int s32xI, int s32yI, string format, params object[] args)
        {
            ;
        }




        //--------------------------------------------------
        // render
        //--------------------------------------------------
        static public void GP(int s32xI, int s32yI, string format, params object[] args)
        {
            // Converts grid cells to pixels; the product of cell size and scale is truncated
            // before multiplying, so width 16 and scale 1.5 give 24 and column 3 lands at x = 72.
            s32xI *= (int)(m_s32FontWidht_Gp * m_tf32Scale_GP);
            s32yI *= (int)(m_s32FontHeight_Gp * m_tf32Scale_GP);

            GP2(s32xI, s32yI, format, args);
        }
        static public void GP2(int s32xI, int s32yI, string format, params object[] args)
        {
            // The string is formatted now, so later changes to args do not affect the queued text.
            String tMessageP = String.Format(format, args);
            // The current GP rotation and scale are stored with the message, so changing them
            // later affects only messages queued afterward; the tint is passed by reference.
            t_sOneGp_list.Add(new clskOneFontMessage(s32xI, s32yI,
                                m_tf32Rotate_GP, m_tf32Scale_GP,
                                ref m_tcTintColor_GP, tMessageP));
        }
        /// <summary>
        /// Pending messages; 512 is only the starting capacity, and the lists grow as needed.
        /// </summary>
        static List<clskOneFontMessage> t_sOneDp_list = new List<clskOneFontMessage>(512);
        static List<clskOneFontMessage> t_sOneGp_list = new List<clskOneFontMessage>(512);

        static public void renderDp()
        {
            // Deferred sorting draws in queue order, and NonPremultiplied blending treats the
            // tint's alpha as straight alpha.
            m_tcSpriteBatch.Begin(
                        SpriteSortMode.Deferred,
                        BlendState.NonPremultiplied
                        );

            Vector2 tPosP;

            foreach (var i in t_sOneDp_list)
            {

                tPosP = new Vector2(i.s32x, i.s32y);

                m_tcSpriteBatch.DrawString(m_tcFont_DP, i.cMessage, tPosP,
                                            i.sColor,
                                            i.f32Rotate,
                                            new Vector2(0, 0),
                                            i.f32Scale,
                                            SpriteEffects.None, 0);
            }

            m_tcSpriteBatch.End();

            // Clearing after drawing shows each queued message for a single render; without it the
            // list would grow every frame.
            t_sOneDp_list.Clear();
        }

        static public void renderGp()
        {
            // Draws game text with the game font under the same batch settings as renderDp, with
            // origin (0, 0) so rotation pivots on the text's top-left corner.
            m_tcSpriteBatch.Begin(
                        SpriteSortMode.Deferred,
                        BlendState.NonPremultiplied
                        );

            Vector2 tPosP;

            foreach (var i in t_sOneGp_list)
            {

                tPosP = new Vector2(i.s32x, i.s32y);

                m_tcSpriteBatch.DrawString(m_tcFont_GP, i.cMessage, tPosP,
                                            i.sColor,
                                            i.f32Rotate,
                                            new Vector2(0, 0),
                                            i.f32Scale,
                                            SpriteEffects.None, 0);
            }

            m_tcSpriteBatch.End();

            // Cleared after drawing, by the same rule as renderDp.
            t_sOneGp_list.Clear();

            //--------------------------------------------------
            if (m_methodDelegate_ != null)
            {
                // The callback runs after End, so its own drawing does not nest inside this batch;
                // it runs on every renderGp call while set.
                m_methodDelegate_();
            }
        }


        //--------------------------------------------------
        static Color m_tcTintColor_DP = Color.White;
        /// <summary>
        /// Current GP style, applied to messages as they are queued; GPC, GPR/GPD and GPS change it
        /// and GPI restores it.
        /// </summary>
        static Color m_tcTintColor_GP = Color.White;
        /// <summary>
        /// DP style state, set by DPC, DPR/DPD and DPS and reset by DPI.
        /// </summary>
        static float m_tf32Rotate_DP = 0;
        static float m_tf32Scale_DP = 1.0f;

        static float m_tf32Rotate_GP = 0;
        static float m_tf32Scale_GP = 1.0f;

        /// <summary>
        /// The overloads build the tint from a Color, bytes 0..255 or floats 0..1; the
        /// three-channel forms give full opacity.
        /// </summary>
        static public void DPC(Color rcColorI)
        {
            m_tcTintColor_DP = rcColorI;
        }
        static public void DPC(byte rI, byte gI, byte bI)
        {
            m_tcTintColor_DP = new Color(rI, gI, bI);
        }
        static public void DPC(byte rI, byte gI, byte bI, byte aI)
        {
            m_tcTintColor_DP = new Color(rI, gI, bI, aI);
        }
        static public void DPC(float rI, float gI, float bI, float aI)
        {
            m_tcTintColor_DP = new Color(rI, gI, bI, aI);
        }
        static public void DPC(float rI, float gI, float bI)
        {
            m_tcTintColor_DP = new Color(rI, gI, bI);
        }
        static public void DPC(ref Vector3 v3)
        {
            m_tcTintColor_DP = new Color(v3);
        }
        static public void DPC(ref Vector4 v4)
        {
            m_tcTintColor_DP = new Color(v4);
        }

        /// <summary>
        /// Same overloads for the GP tint, which GP2 attaches to each message queued afterward.
        /// </summary>
        static public void GPC(Color rcColorI)
        {
            m_tcTintColor_GP = rcColorI;
        }
        static public void GPC(byte rI, byte gI, byte bI)
        {
            m_tcTintColor_GP = new Color(rI, gI, bI);
        }
        static public void GPC(byte rI, byte gI, byte bI, byte aI)
        {
            m_tcTintColor_GP = new Color(rI, gI, bI, aI);
        }
        static public void GPC(float rI, float gI, float bI, float aI)
        {
            m_tcTintColor_GP = new Color(rI, gI, bI, aI);
        }
        static public void GPC(float rI, float gI, float bI)
        {
            m_tcTintColor_GP = new Color(rI, gI, bI);
        }
        static public void GPC(ref Vector3 v3)
        {
            m_tcTintColor_GP = new Color(v3);
        }
        static public void GPC(ref Vector4 v4)
        {
            m_tcTintColor_GP = new Color(v4);
        }


        /// <summary>
        /// Rotation in radians; DPD takes degrees and converts them through clskMath.Deg2Rad.
        /// </summary>
        static public void DPR(float f32RadI)
        {
            m_tf32Rotate_DP = f32RadI;
        }
        static public void DPD(float f32DegI)
        {
            m_tf32Rotate_DP = clskMath.Deg2Rad(f32DegI);
        }
        static public void GPR(float f32RadI)
        {
            m_tf32Rotate_GP = f32RadI;
        }
        static public void GPD(float f32DegI)
        {
            m_tf32Rotate_GP = clskMath.Deg2Rad(f32DegI);
        }

        /// <summary>
        /// Scale for DP text. GPS also changes the cell pitch GP uses, because GP multiplies by
        /// m_tf32Scale_GP.
        /// </summary>
        static public void DPS(float f32ScaleI)
        {
            m_tf32Scale_DP = f32ScaleI;
        }
        static public void GPS(float f32ScaleI)
        {
            m_tf32Scale_GP = f32ScaleI;
        }



        /// <summary>
        /// Restores white, no rotation and unit scale.
        /// </summary>
        static public void DPI()
        {
            m_tcTintColor_DP = Color.White;
            m_tf32Rotate_DP = 0;
            m_tf32Scale_DP = 1.0f;
        }
        static public void GPI()
        {
            m_tcTintColor_GP = Color.White;
            m_tf32Rotate_GP = 0;
            m_tf32Scale_GP = 1.0f;
        }


        static public void setDpSize(int s32xI, int s32yI)
        {
            m_s32FontWidht_Dp = s32xI;
            m_s32FontHeight_Dp = s32yI;
        }
        /// <summary>
        /// Overrides the cell size computed in LoadContent_DP; GP reads it on each call.
        /// </summary>
        static public void setGpSize(int s32xI, int s32yI)
        {
            m_s32FontWidht_Gp = s32xI;
            m_s32FontHeight_Gp = s32yI;
        }
        /// <summary>
        /// Callback invoked at the end of renderGp; null disables it.
        /// </summary>
        static public Delegate_ methodDelegate_
        {
            get { return (m_methodDelegate_); }
            set { m_methodDelegate_ = value; }
        }

        static Delegate_ m_methodDelegate_ = null;


        // パラメータ回収

        static public SpriteFont tcFont_DP
        {
            get { return (m_tcFont_DP); }
        }

        /// <summary>
        /// Read-only view of the GP cell size, for layout done outside this class.
        /// </summary>
        static public int t_s32FontWidht_Gp
        {
            get { return (m_s32FontWidht_Gp); }
        }
        static public int t_s32FontHeight_Gp
        {
            get { return (m_s32FontHeight_Gp); }
        }




        //--------------------------------------------------
        public const uint BIT_NO = 0x00000000;
        /// <summary>
        /// Each BIT_n equals 1 &lt;&lt; n, so BIT_05 is 0x20; BIT_NO is the empty mask.
        /// </summary>
        public const uint BIT_00 = 0x00000001;
        public const uint BIT_01 = 0x00000002;
        public const uint BIT_02 = 0x00000004;
        public const uint BIT_03 = 0x00000008;
        public const uint BIT_04 = 0x00000010;
        public const uint BIT_05 = 0x00000020;
        public const uint BIT_06 = 0x00000040;
        public const uint BIT_07 = 0x00000080;
        public const uint BIT_08 = 0x00000100;
        public const uint BIT_09 = 0x00000200;
        public const uint BIT_10 = 0x00000400;
        public const uint BIT_11 = 0x00000800;
        public const uint BIT_12 = 0x00001000;
        public const uint BIT_13 = 0x00002000;
        public const uint BIT_14 = 0x00004000;
        public const uint BIT_15 = 0x00008000;

        public const uint BIT_16 = 0x00010000;
        public const uint BIT_17 = 0x00020000;
        public const uint BIT_18 = 0x00040000;
        public const uint BIT_19 = 0x00080000;
        public const uint BIT_20 = 0x00100000;
        public const uint BIT_21 = 0x00200000;
        public const uint BIT_22 = 0x00400000;
        public const uint BIT_23 = 0x00800000;
        public const uint BIT_24 = 0x01000000;
        public const uint BIT_25 = 0x02000000;
        public const uint BIT_26 = 0x04000000;
        public const uint BIT_27 = 0x08000000;
        public const uint BIT_28 = 0x10000000;
        public const uint BIT_29 = 0x20000000;
        public const uint BIT_30 = 0x40000000;
        public const uint BIT_31 = 0x80000000;
    };
}
