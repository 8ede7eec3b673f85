// Stands in for the XACT authoring tool (Windows-only): writes the three files clsSoundMgr opens, the
// settings, the wave bank and the sound bank, in the layout MonoGame's AudioEngine, WaveBank and SoundBank
// read. Placeholder sound: one wave, 0.1 s of silence (16-bit mono PCM); every cue listed in cues.txt
// plays it, and a cue marked "loop" there plays it forever.
using System.IO;
using System.Text;

namespace ContentWriters
{
    static class XactWriter
    {
        const string WaveBankName = "Wave Bank";
        const int Rate = 22050, WaveBytes = 4410;

        public static void Write(string source, string output)
        {
            string[] cues = File.ReadAllLines(Path.Combine(source, "cues.txt"));
            Directory.CreateDirectory(output);

            // Settings: one category (unlimited instances, 0 dB) named "Global"; no variables, curves or effects.
            using (BinaryWriter w = Open(output, "aVoxelAction_sound.xgs"))
            {
                w.Write(Encoding.ASCII.GetBytes("XGSF"));
                w.Write(new byte[15]);
                w.Write((ushort)1);
                w.Write(new byte[12]);
                w.Write(77);                    // categories
                w.Write(new byte[20]);
                w.Write(87);                    // category names
                w.Write(new byte[16]);
                w.Write((byte)255);
                w.Write(new byte[7]);
                w.Write((byte)180);             // 0 dB
                w.Write((byte)0);
                w.Write(Encoding.ASCII.GetBytes("Global\0"));
            }

            // Wave bank: version 46, five segments (bank data, entries, -, -, wave data), one entry.
            using (BinaryWriter w = Open(output, "Wave Bank.xwb"))
            {
                w.Write(Encoding.ASCII.GetBytes("WBND"));
                w.Write(46);
                w.Write(44);
                int[] segments = { 52, 84, 136, 24, 0, 0, 0, 0, 160, WaveBytes };
                foreach (int i in segments) w.Write(i);
                w.Write(0);                     // flags: wave data in memory
                w.Write(1);                     // entries
                w.Write(Name64(WaveBankName));
                w.Write(24);                    // entry size
                w.Write(0);
                w.Write(0);
                w.Write(0);                     // entry: duration (unread)
                w.Write(1 << 2 | Rate << 5 | 2 << 23);  // PCM, 1 channel, rate, 2-byte blocks
                w.Write(0);                     // offset in the wave data
                w.Write(WaveBytes);
                w.Write(0);                     // loop region
                w.Write(0);
                w.Write(new byte[WaveBytes]);
            }

            // Sound bank: the wave bank's name, two sounds (once, looping), one simple cue per name, the names.
            int cueAt = 210, namesAt = cueAt + 5 * cues.Length;
            StringBuilder names = new StringBuilder();
            foreach (string cue in cues) names.Append(cue.Split(' ')[0]).Append('\0');
            using (BinaryWriter w = Open(output, "Sound Bank.xsb"))
            {
                w.Write(Encoding.ASCII.GetBytes("SDBK"));
                w.Write(new byte[15]);
                w.Write((ushort)cues.Length);   // simple cues
                w.Write(new byte[6]);
                w.Write((byte)1);               // wave banks
                w.Write((ushort)2);             // sounds
                w.Write((ushort)names.Length);
                w.Write((ushort)0);
                w.Write(cueAt);
                w.Write(0);
                w.Write(namesAt);
                w.Write(new byte[12]);
                w.Write(74);                    // wave bank names
                w.Write(new byte[12]);
                w.Write(Name64(WaveBankName));
                Sound(w, 0);                    // at 138
                Sound(w, 255);                  // at 174
                foreach (string cue in cues)
                {
                    w.Write((byte)0);
                    w.Write(cue.EndsWith(" loop") ? 174 : 138);
                }
                w.Write(Encoding.ASCII.GetBytes(names.ToString()));
            }
        }

        static BinaryWriter Open(string output, string name)
        {
            return new BinaryWriter(File.Create(Path.Combine(output, name)));
        }

        static byte[] Name64(string name)
        {
            byte[] bytes = new byte[64];
            Encoding.ASCII.GetBytes(name).CopyTo(bytes, 0);
            return bytes;
        }

        // A complex sound in category 0 at 0 dB: one clip whose one event plays wave 0 of wave bank 0
        // at time 0, repeated `loops` times (255: forever). 36 bytes; the event list follows the clip.
        static void Sound(BinaryWriter w, byte loops)
        {
            int at = (int)w.BaseStream.Position;
            w.Write((byte)1);                   // complex
            w.Write((ushort)0);                 // category
            w.Write((byte)180);                 // 0 dB
            w.Write(new byte[5]);               // pitch, priority, size
            w.Write((byte)1);                   // clips
            w.Write((byte)180);                 // clip at 0 dB
            w.Write(at + 19);                   // its events
            w.Write(0);                         // no filter
            w.Write((byte)1);                   // events
            w.Write(1);                         // play wave, at 0 ms
            w.Write(new byte[4]);               // random offset, ...
            w.Write((ushort)0);                 // track
            w.Write((byte)0);                   // wave bank
            w.Write(loops);
            w.Write(0);
        }
    }
}
