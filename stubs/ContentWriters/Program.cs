// Build-time content writers: stand-ins for the XNA content tools that cannot run here (the effect
// compiler, the XACT authoring tool, the voxel model and map editors). Run after every build of the
// game: ContentWriters <game's Content source folder> <Content folder beside the executable>.
namespace ContentWriters
{
    static class Program
    {
        static int Main(string[] args)
        {
            string source = args[0], output = args[1];
            EffectPacker.Write(source, output);
            XactWriter.Write(source, output);
            BlockWriter.Write(source, output);
            MapWriter.Write(source, output);
            return 0;
        }
    }
}
