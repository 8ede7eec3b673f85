namespace ContentWriters
{
    static class XactWriter
    {
        public static void Write(string source, string output)
        {
        }
    }
}
