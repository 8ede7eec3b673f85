// Stand-in for the Xbox-only Thread.SetProcessorAffinity: a PC leaves thread placement to the OS.
namespace System.Threading
{
    public static class ThreadAffinity
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] processors) { }
    }
}
