using System.IO;

namespace Talnobex.Iso.Setup.Tools.Tests
{
    /// <summary>
    /// The setup starts one log a run; the tests start a fresh one for each test.
    /// </summary>
    internal static class SetupLog
    {
        public static void Start()
        {
            // Logger is null until the first Init in this process.
            if (FileSystem.Logger != null)
                FileSystem.Logger.Close();

            // Init starts the log file afresh, so one test's lines never show in the next.
            FileSystem.Init();
        }

        public static string Read()
        {
            // FileShare.ReadWrite lets the log be read while FileSystem.Logger still has it open
            // for writing.
            using (var stream = new FileStream(FileSystem.GetAppDataPath("setup.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
