/*
 * Wraps XNA's XACT audio. The constructor loads the engine settings, wave bank and sound bank from
 * fixed paths under Content, and stores itself as the instance that RS() returns, so one must be
 * built before any RS() call. Sound effects are played without keeping a handle. One BGM cue is
 * held for pause, resume and stop, and update() must be called regularly to advance the engine.
 */
using System;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

using cyviLix;

namespace aVoxelAct
{
    public class clsSoundMgr
    {
        // [ 共有メンバフィールド  ]
        private static clsSoundMgr tSingletonInstance;

        // オーディオエンジン
        private AudioEngine m_cAudioEngine;
        // ウェーブバンク
        private WaveBank m_cWaveBank; 
        // サウンドバンク
        private SoundBank m_cSoundBank;  
 
       
        // BGMのオブジェクト
        private Cue m_cCue;



        public clsSoundMgr()
        {
            // A later construction replaces the instance that RS() returns.
            tSingletonInstance = this;

            // チュートリアルを参考に サウンドエンジンの作成
            // AudioStudio
            m_cAudioEngine = new AudioEngine("Content\\aVoxelAction_sound.xgs");  //xgsだよ

            //バンクのロードしバンクを登録
            m_cWaveBank = new WaveBank(m_cAudioEngine, "Content\\Wave Bank.xwb");
            m_cSoundBank = new SoundBank(m_cAudioEngine, "Content\\Sound Bank.xsb");//プロジェクト名とコンテンツ名が違うと確認が要求される
        }

        // 再生
        public void play(String cCueName)
        {
            m_cSoundBank.PlayCue(cCueName);
        }

        // BGM
        public void setAndPlay_bgm(String cCueName)
        {
            // Any previous BGM cue is not stopped here; stop_bgm() does that.
            m_cCue = m_cSoundBank.GetCue(cCueName);
            m_cCue.Play();
        }

        public void pause_bgm()
        {
            if (m_cCue != null) m_cCue.Pause();
        }

        public void resume_bgm()
        {
            if (m_cCue != null) m_cCue.Resume();
        }

        public void stop_bgm()
        {
            if (m_cCue != null)
            {
                // AsAuthored lets the cue end as set in the XACT project. Clearing the field
                // afterwards makes pause and resume do nothing until the next setAndPlay_bgm().
                m_cCue.Stop(AudioStopOptions.AsAuthored);
                m_cCue = null;
            }
        }

        public void update()
        {
            m_cAudioEngine.Update();//更新忘れ
        }

        public static clsSoundMgr RS()
        {
            clskMisc.SUPER_ASSERT(tSingletonInstance != null, 2018920257, "... not exsit Singleton");
            return tSingletonInstance;  // メンバフィールドはnullかどうか確認しているので、問題ない・・・はず
        }

    }
}
