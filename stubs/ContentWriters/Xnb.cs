// Writes one uncompressed XNB file, the container MonoGame's ContentManager reads: the header, one
// type reader, no shared resources, then the object the caller writes for that reader.
using System;
using System.IO;

namespace ContentWriters
{
    static class Xnb
    {
        public static void Write(string path, string reader, Action<BinaryWriter> body)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
            writer.Write(0);
            writer.Write7BitEncodedInt(1);
            writer.Write(reader);
            writer.Write(0);
            writer.Write7BitEncodedInt(0);
            writer.Write7BitEncodedInt(1);
            body(writer);
            writer.Flush();
            stream.Position = 6;
            writer.Write((int)stream.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, stream.ToArray());
        }
    }
}
