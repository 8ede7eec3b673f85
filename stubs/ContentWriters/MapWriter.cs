// Stands in for the map editor: writes map1.txt (portal and chip lines) as blocks/map1.xnb in the
// layout mapchip_Readers reads: the portal count and portals (start corner, end corner, number and
// chip count, both 0 here), then the chip count and chips (position, block type, block state, move).
// Everything lies at z = 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ContentWriters
{
    static class MapWriter
    {
        public static void Write(string source, string output)
        {
            List<string[]> portals = new List<string[]>(), chips = new List<string[]>();
            foreach (string line in File.ReadAllLines(Path.Combine(source, "map1.txt")))
            {
                string[] f = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (f.Length != 0) (f[0] == "portal" ? portals : chips).Add(f);
            }
            Func<string, float> F = s => float.Parse(s, CultureInfo.InvariantCulture);
            Xnb.Write(Path.Combine(output, "blocks", "map1.xnb"), "aVoxelAct.mapchip_Readers, aVoxelAct", w =>
            {
                w.Write(portals.Count);
                foreach (string[] p in portals)
                {
                    w.Write(F(p[1])); w.Write(F(p[2])); w.Write(0f);
                    w.Write(F(p[3])); w.Write(F(p[4])); w.Write(0f);
                    w.Write((short)0); w.Write((short)0);
                }
                w.Write(chips.Count);
                foreach (string[] c in chips)
                {
                    w.Write(F(c[1])); w.Write(F(c[2])); w.Write(0f);
                    w.Write(int.Parse(c[3])); w.Write(uint.Parse(c[4])); w.Write(F(c[5]));
                }
            });
        }
    }
}
