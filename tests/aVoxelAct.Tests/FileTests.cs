/*
 * Runs clskFile's text pipeline in the order the calls need: read, cut comments, expand includes,
 * parse into a file list, then read each file's last write time. Other cases check that a missing
 * file is reported through clskError's shared state and console output, and exercise a few
 * clskString helpers. Files are made in a new temporary folder, which is deleted in finally even
 * when an assert fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using cyviLix;
using Xunit;

namespace aVoxelAct.Tests
{
    public class FileTests
    {
        private static string[] list(clskFile cFile)
        {
            return cFile.acFileListString.Select(s => s.ToString()).ToArray();
        }

        [Fact]
        public void ReadsAListWithCommentsAndAnIncludeIntoItsFileList()
        {
            string cDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(cDir + "/sub");
            foreach (string c in new[] { "a.txt", "c.bin", "sub/s.png" }) File.WriteAllText(cDir + "/" + c, "");
            // The include lists s.png by a bare name, yet it is expected as sub/s.png, so names in
            // an included file resolve against that file's folder.
            File.WriteAllText(cDir + "/sub/inc.txt", "s.png\n");
            // no newline at the end
            File.WriteAllText(cDir + "/list.txt", "// head.txt\n" + cDir + "/a.txt /* x.txt */\n#include \"" + cDir
                + "/sub/inc.txt\"\n/* b.txt\n */ " + cDir + "/a.txt\n" + cDir + "/c.bin");
            try
            {
                // The list mixes a line comment, inline and multi-line block comments, an include,
                // a repeated entry, and no final newline.
                clskFile cFile = new clskFile(cDir + "/list.txt");
                Assert.True(cFile.read_text());
                cFile.cutComment_text();
                Assert.True(cFile.include_text());
                cFile.analyzeFileList_text();

                // head.txt, x.txt and b.txt only appear inside comments and must vanish; a.txt is
                // listed twice but kept once, at its first position.
                Assert.Equal(new[] { cDir + "/a.txt", cDir + "/sub/s.png", cDir + "/c.bin" }, list(cFile));
                Assert.True(cFile.getLastWriteTime_text());
                // There is one write time per listed file, so three here.
                Assert.Equal(3, cFile.acLastWriteTimeString.Count);
            }
            finally
            {
                Directory.Delete(cDir, true);
            }
        }

        [Fact]
        public void MissingListedFileIsReportedThroughClskError()
        {
            clskFile cFile = new clskFile("list.txt");
            // Setting the buffer directly skips read_text, so no list file is needed on disk.
            cFile.cBuffer_text = new StringBuilder("no/{such}.txt\n");
            cFile.analyzeFileList_text();
            Assert.False(cFile.getLastWriteTime_text());
            // The failure is kept in clskError's static state, which render reads later.
            Assert.Equal(clskError.enmError.ER___FILE_NOT_EXIST, clskError.eError);

            // render(false) writes to the console, so Console.Out is swapped for a StringWriter
            // and restored in finally.
            TextWriter cOld = Console.Out;
            StringWriter cOut = new StringWriter();
            Console.SetOut(cOut);
            try { clskError.render(false); } finally { Console.SetOut(cOld); }
            Assert.Contains("error：no/{such}.txt", cOut.ToString());
        }

        [Fact]
        public void ListStartingWithAnEmptyLineOrEndingInADotIsRead()
        {
            clskFile cFile = new clskFile("list.txt");
            // The leading empty line yields no entry, and "b." with nothing after the dot is not
            // taken as a file name.
            cFile.cBuffer_text = new StringBuilder("\na.txt\nb.");
            cFile.analyzeFileList_text();
            Assert.Equal(new[] { "a.txt" }, list(cFile));
        }

        [Fact]
        public void StringEqualsAndLastIndexOfSeeTheWholeTextAndZenkakuReadsShiftJis()
        {
            StringBuilder cL = new StringBuilder("abc"), cLonger = new StringBuilder("abcdef"), cSame = new StringBuilder("abc");
            Assert.False(clskString.equals(ref cL, ref cLonger));
            Assert.True(clskString.equals(ref cL, ref cSame));
            // The search starts at index 2 and looks back, finding 'a' at 0.
            Assert.Equal(0, clskString.lastIndexOf(ref cL, 'a', 2));
            Assert.False(clskString.isZenkaku("abc"));
            // One full-width character is enough for the mixed string to count.
            Assert.True(clskString.isZenkaku("aあ"));
        }
    }
}
