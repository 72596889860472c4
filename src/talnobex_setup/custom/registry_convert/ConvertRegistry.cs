using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Talnobex.Iso.Setup.Tools
{
    public class ConvertRegistry
    {
        /// <summary>
        /// Custom action procedure for migration from old Talnobex Iso data to new file-based version
        /// </summary>
        /// <returns>
        /// Returns zero if everything worked fine.
        /// Returns one if anything bad happened
        /// </returns>
        public static IntPtr Convert()
        {
            // FileSystem.Init must have run first, because every Log call writes to its Logger.
            // Any exception is turned into status 1.
            try
            {
                FileSystem.Log("### Converting registry entries to new Talnobex-Format ###");
                FileSystem.Log(String.Format("\tStarted at {0}", DateTime.Now));

                Registration.Load();        // if there's registry data, this will convert and save it
                FileSystem.Log("### Done. ###");
                return IntPtr.Zero;
            }
            catch (Exception exx)
            {
                FileSystem.Log("##############");
                FileSystem.Log("### Error. ###");
                FileSystem.Log(exx.ToString());
                return new IntPtr(1);
            }
        }

        /// <summary>
        /// This always returns zero. A failure to write the log is shown in a message box and not
        /// reported to the caller.
        /// </summary>
        public static IntPtr Log([MarshalAs(UnmanagedType.LPWStr)] String s, [MarshalAs(UnmanagedType.LPWStr)] String caller)
        {
            try
            {
                FileSystem.Log(s, caller);
                return IntPtr.Zero;
            }
            catch (Exception exx)
            {
                System.Windows.MessageBox.Show(exx.ToString());
                return IntPtr.Zero;
            }
        }
    }
}
