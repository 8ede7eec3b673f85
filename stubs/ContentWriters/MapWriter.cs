namespace ContentWriters
{
    static class MapWriter
    {
        public static void Write(string source, string output)
        {
        }
    }
}
