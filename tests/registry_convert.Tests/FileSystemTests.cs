/*
 * Tests of FileSystem's log and its directory copy. Each test instance gets its own random folder
 * under the temp path, which Dispose deletes with its whole tree. The log tests restart the setup
 * log through SetupLog and read it back to check what was written.
 */
using System;
using System.IO;
using Xunit;

namespace Talnobex.Iso.Setup.Tools.Tests
{
    public class FileSystemTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void InitStartsAFreshLog()
        {
            SetupLog.Start();
            FileSystem.Log("left from before");
            FileSystem.Logger.Close();

            // Init after the old logger is closed must return zero and empty the log, so earlier
            // text is gone.
            Assert.Equal(IntPtr.Zero, FileSystem.Init());
            Assert.DoesNotContain("left from before", SetupLog.Read());
        }

        [Fact]
        public void LogWritesTimeCallerAndText()
        {
            SetupLog.Start();
            FileSystem.Log("Kopiere Dateien.", "CopyFiles");
            FileSystem.Log("Ohne Aufrufer.");

            string log = SetupLog.Read();
            // A line holds the time to milliseconds, then a comma and the caller right-aligned in
            // 26 characters: 17 spaces plus the 9 of CopyFiles, or 26 spaces with no caller.
            Assert.Matches(@"(?m)^\[\d\d:\d\d:\d\d\.\d{3}, {17}CopyFiles\] Kopiere Dateien\.\r?$", log);
            Assert.Matches(@"(?m)^\[\d\d:\d\d:\d\d\.\d{3}, {26}\] Ohne Aufrufer\.\r?$", log);
        }

        [Fact]
        public void CopyDirectoryCopiesTheTreeOrOnlyTheTopFolder()
        {
            string src = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "top.txt"), "top");
            File.WriteAllText(Path.Combine(src, "sub", "inner.txt"), "inner");

            Assert.True(FileSystem.CopyDirectory(src, Path.Combine(root, "all")));
            Assert.Equal("top", File.ReadAllText(Path.Combine(root, "all", "top.txt")));
            Assert.Equal("inner", File.ReadAllText(Path.Combine(root, "all", "sub", "inner.txt")));

            // With false only the top folder's files are copied, so the subfolder is not created.
            Assert.True(FileSystem.CopyDirectory(src, Path.Combine(root, "top"), false));
            Assert.True(File.Exists(Path.Combine(root, "top", "top.txt")));
            Assert.False(Directory.Exists(Path.Combine(root, "top", "sub")));
        }

        [Fact]
        public void CopyDirectoryFailsWithoutTheSource()
        {
            // A missing source gives false instead of an exception.
            Assert.False(FileSystem.CopyDirectory(Path.Combine(root, "missing"), Path.Combine(root, "dest")));
        }
    }
}
