// Stands in for the voxel model editor: writes blank placeholder models. Each line of blocks.txt
// (name, size x y z, colour rrggbb) becomes blocks/<name>.xnb in the layout clsBlocks.load reads:
// the voxel array's byte size, a blank int, the attribute, the bounds, then the voxels (position,
// scale, colour), here one block the size of the bounds at the model's centre.
using System;
using System.IO;

namespace ContentWriters
{
    static class BlockWriter
    {
        public static void Write(string source, string output)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(source, "blocks.txt")))
            {
                string[] f = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                float x = int.Parse(f[1]), y = int.Parse(f[2]), z = int.Parse(f[3]);
                int rgb = Convert.ToInt32(f[4], 16);
                Xnb.Write(Path.Combine(output, "blocks", f[0] + ".xnb"), "aVoxelAct.blk_Readers, aVoxelAct", w =>
                {
                    w.Write(40);
                    w.Write(0);
                    w.Write(0u);
                    w.Write(x); w.Write(y); w.Write(z);
                    w.Write(0f); w.Write(0f); w.Write(0f);
                    w.Write(x); w.Write(y); w.Write(z);
                    w.Write((rgb >> 16) / 255f); w.Write((rgb >> 8 & 255) / 255f); w.Write((rgb & 255) / 255f); w.Write(1f);
                });
            }
        }
    }
}
