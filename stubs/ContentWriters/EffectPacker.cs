namespace ContentWriters
{
    static class EffectPacker
    {
        public static void Write(string source, string output)
        {
        }
    }
}
