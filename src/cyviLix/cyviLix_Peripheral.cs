/*
 * Polls the keyboard, mouse and four game pads once per frame through a singleton, and keeps the
 * previous mouse and key states so that edges can be detected. update() must run once each frame
 * before any reads, because it shifts the current state into the old state. Every pad whose own
 * update reports true is counted and has its buttons merged into the active pad. The merge pad
 * then copies the active pad's state and derives repeat, trigger, release and no-input frame
 * information from it. clskKeyBoard wraps KeyboardState with held, pressed-this-frame and
 * released-this-frame queries.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace cyviLix
{
   //*--------------------------------------------------------------
   //*
   //*--------------------------------------------------------------
   public class clskPeripheral
   {
      private const int MAX_PAD_NUM = 4;

      private static clskPeripheral tSingletonInstance;

      private int m_s32PadNum;
      /// <summary>
      /// Indices 0 to 3 match MAX_PAD_NUM. Each loop and each cPad0 to cPad3 property covers
      /// exactly these four pads.
      /// </summary>
      private clskPad[] m_acPad = {  new clskPad(0), new clskPad(1),
                                      new clskPad(2), new clskPad(3) };
      /// <summary>
      /// Index -1 marks a combined pad that is not tied to one controller. It is cleared and
      /// refilled from the connected pads every frame.
      /// </summary>
      private clskPad m_cActivePad = new clskPad(-1);
      private clskKeyBoard m_cKeyBoard = new clskKeyBoard();
      private clskPad m_cMergePad = new clskPad(-1);

      private MouseState m_sMouseState = new MouseState();
      private MouseState m_sMouseState_old = new MouseState();

      //*
      public clskPeripheral()
      {
         tSingletonInstance = this;
      }

      //*
      public static clskPeripheral RS()
      {
         clskMisc.SUPER_ASSERT((tSingletonInstance != null), 1409422424u, "... not exsit Singleton");
         return tSingletonInstance;
      }

      /// <summary>
      /// The order matters. The mouse state is shifted into the old slot before it is polled, and
      /// the pad count and active pad are reset before the loop. mergeAll runs last because it
      /// reads the active pad that the loop has just filled.
      /// </summary>
      public void update()
      {
         m_cKeyBoard.update();
         m_sMouseState_old = m_sMouseState;
         m_sMouseState = Mouse.GetState();
         m_s32PadNum = 0;
         m_cActivePad.clear();

         foreach (clskPad item in m_acPad) {
            if(item.update() == true)
            {
               m_s32PadNum++;
               m_cActivePad.mergeButton( item);
            }
         }
         mergeAll();
      }

      //*
      private void mergeAll()
      {
         //*クリアして
         m_cMergePad.clear();

         UInt32 u32Beta = m_cActivePad.u32Beta;

         m_cMergePad.sL1 = m_cActivePad.sL1;
         m_cMergePad.sR1 = m_cActivePad.sR1;
         m_cMergePad.f32L2 = m_cActivePad.f32L2;
         m_cMergePad.f32R2 = m_cActivePad.f32R2;

         // When no bit is held, the counter increases. Any held bit sets it back to 0.
         if (u32Beta == 0) {
            m_cMergePad.u32UnInputFrame++;
         } else {
            m_cMergePad.u32UnInputFrame = 0;
         }

         //*コピーして
         m_cMergePad.u32Beta = u32Beta;
         //*リピート情報を乗せる
         m_cMergePad.repeat( m_cMergePad.u32Beta_old);
         //*トリガ情報を作成。エッジは除去済みなので、ノーマルなアルゴリズムで作成可能。
         m_cMergePad.u32Trig = clskMisc.getTrigBit(m_cMergePad.u32Beta_old, m_cMergePad.u32Beta);
         m_cMergePad.u32Rel  = clskMisc.getDownBit(m_cMergePad.u32Beta_old, m_cMergePad.u32Beta);
      }

      //*
      public void setVibLR(int s32FrameI, Single f32ForceI)
      {
         // Only pads reporting bConnect receive the vibration request; unconnected pads are
         // skipped.
         foreach (clskPad item in m_acPad) {
            if (item.bConnect == true) {
               item.setVibLR(s32FrameI, f32ForceI);
            }
         }
      }


      //*
      public void setVibLR(int s32FrameLI, float f32ForceLI, int s32FrameRI, float f32ForceRI)
      {
         foreach (clskPad item in m_acPad) {
            if (item.bConnect == true) {
               item.setVibLR(s32FrameLI, f32ForceLI, s32FrameRI, f32ForceRI);
            }
         }
      }

      //*
      public int s32PadNum
      {
         get { return m_s32PadNum; }
      }

      //*
      public int s32MaxPadNum
      {
         get { return clskPeripheral.MAX_PAD_NUM; }
      }

      //*
      public clskKeyBoard cKeyBoard
      {
         get { return m_cKeyBoard; }
      }

      //*
      public clskPad getPad(int i)
      {
         // No bounds check is done; an index outside 0 to 3 throws IndexOutOfRangeException.
         return m_acPad[i];
      }

      //*
      public clskPad getActivePad()
      {
         return m_cActivePad;
      }

      //*
      public clskPad getMergePad()
      {
         return m_cMergePad;
      }


      //*
      public clskPad cPad0
      {
         get { return m_acPad[0]; }
      }

      public clskPad cPad1
      {
         get { return m_acPad[1]; }
      }

      public clskPad cPad2
      {
         get { return m_acPad[2]; }
      }

      public clskPad cPad3
      {
         get { return m_acPad[3]; }
      }


      //*
      public clskPad cPadA
      {
         get { return m_cActivePad; }
      }

      //*
      public Single f32AnalogPlay
      {
         // Write-only. The value goes to the four physical pads but not to the active or merge
         // pad.
         set {
            foreach (clskPad item in m_acPad) {
               item.f32AnalogPlay = value;
            }
         }
      }

      //*
      public clskPad cPadM
      {
         get { return m_cMergePad; }
      }

      //*
      public MouseState sMouseState
      {
         get
         {
            return m_sMouseState;
         }
      }

      //*
      public MouseState sMouseState_old
      {
         get
         {
            return m_sMouseState_old;
         }
      }

   }
}

//*--------------------------------------------------------------
namespace cyviLix
{
   //*--------------------------------------------------------------
   public class clskKeyBoard
   {
      //*
      public KeyboardState sKeyboardState
      {
         get
         {
            return m_sKeyboardState;
         }
      }

      private KeyboardState m_sKeyboardState = new KeyboardState();
      private KeyboardState m_sKeyboardState_old = new KeyboardState();

      //*
      public clskKeyBoard(){
      }

      //*
      public void update()
      {
         // The previous state is copied before polling, so trig and rel compare this frame against
         // the last. Calling update twice in one frame would make both states nearly equal and
         // lose the edges.
         m_sKeyboardState_old = m_sKeyboardState;
         m_sKeyboardState = Keyboard.GetState();
      }

      //*
      public bool beta(Keys eKeysI)
      {
         return m_sKeyboardState.IsKeyDown(eKeysI);
      }

      //*
      public bool trig(Keys eKeysI)
      {
         // True only on the first frame a key is down. A key held for three frames gives true,
         // false, false.
         return m_sKeyboardState.IsKeyDown(eKeysI) && !m_sKeyboardState_old.IsKeyDown(eKeysI);
      }

      //*
      public bool rel(Keys eKeysI)
      {
         // True only on the first frame after a held key comes up.
         return m_sKeyboardState.IsKeyUp(eKeysI) && m_sKeyboardState_old.IsKeyDown(eKeysI);
      }

   }
}
