// Stands in for the effect compiler (MonoGame's mgfxc needs Wine and Windows DLLs): packs the effect written in
// GLSL in Content/Effect1 (the table Effect1.txt and the shader texts it names) into Content/Effect1.xnb, an MGFX
// effect (version 11, profile 0 = OpenGL) holding each shader text as it is. Each numeric parameter is a constant
// buffer of its own, named as the parameter; a shader's uniforms (constant buffers and samplers) and attributes
// (POSITION0, COLOR0, TEXCOORDn, NORMAL0) are read from its text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ContentWriters
{
    static class EffectPacker
    {
        public static void Write(string source, string output)
        {
            string folder = Path.Combine(source, "Effect1");
            var parameters = new List<string[]>();
            var techniques = new List<string[]>();
            foreach (string line in File.ReadAllLines(Path.Combine(folder, "Effect1.txt")))
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                (words[0] == "technique" ? techniques : parameters).Add(words);
            }
            string[] names = parameters.Select(p => p[1].Split('[')[0]).ToArray();
            string[] textures = names.Where((n, i) => parameters[i][0] == "texture2D").ToArray();
            string[] buffers = names.Except(textures).ToArray();
            string[] shaders = techniques.SelectMany(t => t.Skip(2)).Distinct().ToArray();

            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            // constant buffers: name, size (a register of 16 bytes a row and element), its parameter at offset 0
            w.Write(buffers.Length);
            foreach (string name in buffers)
            {
                int i = Array.IndexOf(names, name);
                w.Write(name);
                w.Write((short)(16 * (parameters[i][0] == "float4x4" ? 4 : 1) * Math.Max(1, elements(parameters[i]))));
                w.Write(1);
                w.Write(i);
                w.Write((ushort)0);
            }
            // shaders: stage, file, entry point, GLSL text, samplers, constant buffers, attributes
            w.Write(shaders.Length);
            foreach (string file in shaders)
            {
                string text = File.ReadAllText(Path.Combine(folder, file));
                var uniforms = Regex.Matches(text, @"uniform\s+(\w+)\s+(\w+)").Where(m => m.Groups[2].Value != "posFixup");
                var samplers = uniforms.Where(m => m.Groups[1].Value == "sampler2D").Select(m => m.Groups[2].Value).ToArray();
                var attributes = Regex.Matches(text, @"attribute\s+\w+\s+([A-Z]+)(\d+)");
                w.Write(file.EndsWith(".vert"));
                w.Write(file);
                w.Write("main");
                byte[] code = Encoding.ASCII.GetBytes(text);
                w.Write(code.Length);
                w.Write(code);
                // a sampler: 2D, texture unit and sampler slot (the texture's place among the table's), no baked state
                w.Write((byte)samplers.Length);
                foreach (string name in samplers)
                {
                    w.Write((byte)0);
                    w.Write((byte)index(textures, name));
                    w.Write((byte)index(textures, name));
                    w.Write(false);
                    w.Write(name);
                    w.Write((byte)index(names, name));
                }
                var constants = uniforms.Select(m => m.Groups[2].Value).Except(samplers).ToArray();
                w.Write((byte)constants.Length);
                foreach (string name in constants)
                    w.Write((byte)index(buffers, name));
                w.Write((byte)attributes.Count);
                foreach (Match m in attributes)
                {
                    w.Write(m.Groups[1].Value + m.Groups[2].Value);
                    w.Write((byte)index(new[] { "POSITION", "COLOR", "TEXCOORD", "NORMAL" }, m.Groups[1].Value));
                    w.Write(byte.Parse(m.Groups[2].Value));
                    w.Write((short)0);
                }
            }
            // parameters, then techniques: name, annotations, one pass (name, annotations, its two shaders, no
            // blend, depth or raster state)
            w.Write(parameters.Count);
            foreach (string[] p in parameters)
                parameter(w, p[0], p[1].Split('[')[0], elements(p));
            w.Write(techniques.Count);
            foreach (string[] t in techniques)
            {
                w.Write(t[1]);
                w.Write(0);
                w.Write(1);
                w.Write("P0");
                w.Write(0);
                w.Write(Array.IndexOf(shaders, t[2]));
                w.Write(Array.IndexOf(shaders, t[3]));
                w.Write(false);
                w.Write(false);
                w.Write(false);
            }
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            byte[] body = stream.ToArray();

            // EffectReader reads a length, then the MGFX header (signature, version, profile, effect cache key), the body
            Xnb.Write(Path.Combine(output, "Effect1.xnb"), "Microsoft.Xna.Framework.Content.EffectReader", x =>
            {
                x.Write(10 + body.Length);
                x.Write(Encoding.ASCII.GetBytes("MGFX"));
                x.Write((byte)11);
                x.Write((byte)0);
                x.Write(BitConverter.ToInt32(MD5.HashData(body)));
                x.Write(body);
            });
        }

        // One parameter (class, type, name, semantic, annotations, rows, columns, elements, members, values):
        // float, floatN, floatNxN or texture2D; an array holds its elements as nameless parameters.
        static void parameter(BinaryWriter w, string type, string name, int count)
        {
            bool texture = type == "texture2D";
            string[] size = type.Substring(texture ? 9 : 5).Split('x');
            int rows = size.Length == 2 ? int.Parse(size[0]) : 1, columns = size[^1] == "" ? 1 : int.Parse(size[^1]);
            w.Write((byte)(texture ? 3 : size.Length == 2 ? 2 : size[0] == "" ? 0 : 1));
            w.Write((byte)(texture ? 7 : 3));
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write((byte)(texture ? 0 : rows));
            w.Write((byte)(texture ? 0 : columns));
            w.Write(count);
            for (int i = 0; i < count; i++)
                parameter(w, type, "", 0);
            w.Write(0);
            if (!texture && count == 0)
                w.Write(new byte[4 * rows * columns]);
        }

        static int elements(string[] p)
        {
            return p[1].Contains('[') ? int.Parse(p[1].Split('[', ']')[1]) : 0;
        }

        static int index(string[] names, string name)
        {
            int i = Array.IndexOf(names, name);
            return i >= 0 ? i : throw new InvalidDataException("Effect1: unknown name " + name);
        }
    }
}
