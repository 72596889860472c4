using System;
using Microsoft.Win32;
using Talnobex.Iso.Setup.Tools;

namespace Talnobex.Iso.Setup.Host
{
    /// <summary>
    /// Does the setup program's part: it loads registry_convert and calls its custom actions.
    /// </summary>
    public class Program
    {
        public static int Main()
        {
            // Windows always has HKEY_CURRENT_USER\Software, Mono's registry starts empty.
            Registry.CurrentUser.CreateSubKey("Software").Close();

            // Init starts the setup log that Convert writes its errors to.
            Console.WriteLine("FileSystem.Init: {0}", FileSystem.Init());

            IntPtr result = ConvertRegistry.Convert();
            Console.WriteLine("ConvertRegistry.Convert: {0}", result);

            // The exit code is Convert's result: the tests expect 0 on success and 1 when the
            // registration file cannot be written.
            return result.ToInt32();
        }
    }
}
