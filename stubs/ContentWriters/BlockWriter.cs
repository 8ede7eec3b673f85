namespace ContentWriters
{
    static class BlockWriter
    {
        public static void Write(string source, string output)
        {
        }
    }
}
