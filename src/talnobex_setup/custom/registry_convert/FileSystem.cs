/*
 * Provides setup-time helpers: a shared log writer, a recursive directory copy, and paths under
 * the local application data folder. Init must run first. It recreates the log file in the vendor
 * folder and opens the static Logger with AutoFlush, so each line reaches disk straight away. Log
 * and GetAppDataPath write through that writer, and Close ends it. An IntPtr.Zero return reports
 * success to a native caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Talnobex.Iso.Setup.Tools
{
    public class FileSystem
    {
        /// <summary>
        /// This writer is shared by every caller and is null until Init runs, so calling Log before
        /// Init throws.
        /// </summary>
        public static StreamWriter Logger;
        public static IntPtr Init()
        {
            string
                datafolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mepla Software\Talnobex Iso",
                logfile = "setup.log";

            if (!Directory.Exists(datafolder))
            {
                Directory.CreateDirectory(datafolder);
            }

            logfile = datafolder + @"\" + logfile;

            // Deleting the old file means each setup run starts with an empty log.
            if (File.Exists(logfile))
            {
                File.Delete(logfile);
            }

            Logger = new StreamWriter(logfile);
            Logger.AutoFlush = true;

            return IntPtr.Zero; // no error occured
        }

        /// <summary>
        /// Writes a stirng to the log-file
        /// </summary>
        /// <param name="s">Content of s is going to be logged</param>
        /// <param name="Caller">Who logged the data</param>
        public static void Log(string s, string Caller = "")
        {
            // Each line shows the time as HH:mm:ss.fff, then the caller right-aligned in a
            // 25-character field, then the text, for example "[14:03:07.250, ...LOAD]
            // Searching...".
            Logger.WriteLine(
                String.Format("[{0}, {1,25}] {2}", DateTime.Now.ToString("HH:mm:ss.fff"),
                    Caller, s)
            );
        }
        
        internal static IntPtr Close()
        {
            Logger.Flush();
            Logger.Close();

            return IntPtr.Zero;
        }
        
        /// <summary>
        /// Copy folder with all its files (and subfolders).
        /// </summary>
        /// <param name="src">Path of source.</param>
        /// <param name="dest">Path of destination</param>
        /// <param name="sub">If true, all files and sub-folders will be copied.</param>
        /// <returns>True if the folder has been copied sucessfully.</returns>
        public static bool CopyDirectory(string src, string dest, bool sub = true, bool overwrite = true)
        {
            // Any exception stops the copy, prints its message to the console, and returns false.
            // Files already copied stay in place.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(src);

                if (!Directory.Exists(dest))
                    Directory.CreateDirectory(dest);

                foreach (FileInfo fi in dir.GetFiles())
                    fi.CopyTo(Path.Combine(dest, fi.Name), overwrite);

                if (sub)
                {
                    foreach (DirectoryInfo di in dir.GetDirectories())
                        CopyDirectory(di.FullName, Path.Combine(dest, di.Name), sub, overwrite);
                }
                return true;
            }
            catch (Exception exx)
            {
                Console.WriteLine("ERROR (io-1)\n\n" + exx.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds a path under the vendor folder in local application data and creates the file's
        /// parent directory. This lets the caller write the file at once. Only directories are
        /// created, never the file itself. A name with subfolders such as "a\b.xml" gets all of
        /// them.
        /// </summary>
        public static string GetAppDataPath(string file)
        {
            Log("Fetching information for " + file, "GetAppDataPath");

            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if (!Directory.Exists(appdata))
            {
                Directory.CreateDirectory(appdata);

                Log("Creating directory " + appdata, "GetAppDataPath");
            }

            string dir = appdata + @"\Mepla Software\Talnobex Iso\" + file;

            if (!Directory.Exists(Path.GetDirectoryName(dir)))
            {
                Log("Creating directory " + Path.GetDirectoryName(dir), "GetAppDataPath");
                Directory.CreateDirectory(Path.GetDirectoryName(dir));
            }

            Log("Returning " + dir, "GetAppDataPath");

            return dir;
        }
    }
}
