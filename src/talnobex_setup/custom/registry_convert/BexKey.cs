/*
 * Holds a license key string and checks it against the serial number of the volume that the
 * running assembly is on. The key is read as a base-11 number whose digits are the letters A to K.
 * ToInt adds up each letter's index times a power of 11. IsValid compares that sum with the
 * absolute volume serial from the Win32 GetVolumeInformation call. Only the Bex string is public
 * state, so it is all that XML serialization carries.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;

namespace Talnobex.Iso.Model.Base.Crypt
{
    [Serializable]
    public class BexKey
    {
        [DllImport("Kernel32.dll", EntryPoint = "GetVolumeInformation", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern long GetVolumeInformation(
            string PathName,
            StringBuilder VolumeNameBuffer,
            UInt32 VolumeNameSize,
            ref Int32 VolumeSerialNumber,
            ref UInt32 MaximumComponentLength,
            ref UInt32 FileSystemFlags,
            StringBuilder FileSystemNameBuffer,
            UInt32 FileSystemNameSize);

        public string Bex { get; set; }

        [NonSerialized]
        private static readonly string Kette = "ABCDEFGHIJK";

        [NonSerialized]
        private static readonly int BASIS = Kette.Length;

        [NonSerialized]
        private int BexInt = -1;

        public BexKey(string key)
        {
            Bex = key;
            BexInt = ToInt();
        }

        // Needed for Xml-Serializing
        public BexKey()
        {
            Bex = "";
            BexInt = 0;
        }

        /// <summary>
        /// Digits are weighted from the right, so "BCA" gives 1*121 + 2*11 + 0 = 143, and an empty
        /// string gives 0.
        /// </summary>
        private int ToInt()
        {
            int res = 0;

            for (int i = 0; i < this.Bex.Length; i++)
            {
                res += (int)(Math.Pow(BASIS, (Bex.Length - 1 - i)) * ZeichenToZahl(Bex[i]));
            }

            return res;
        }

        /// <summary>
        /// Any character outside A to K counts as digit 0, the same as 'A'. This includes lowercase
        /// letters.
        /// </summary>
        private int ZeichenToZahl(char zeichen)
        {
            for (int i = 0; i < Kette.Length; i++)
            {
                if (Kette[i] == zeichen)
                    return i;
            }
            return 0;
        }

        public static int GetVolumeSerial()
        {
            // Only the drive root of the assembly's location is passed, for example "C:\".
            string volume = Path.GetPathRoot(Assembly.GetExecutingAssembly().Location);
            Int32 sn = 0;
            UInt32 maximumComponentLength = 0;
            StringBuilder bVolumeName = new StringBuilder(256);
            UInt32 fileSystemFlags = 0;
            StringBuilder bFileSystemName = new StringBuilder(256);

            // A zero return from the API means the call failed, and the method then reports serial
            // 0.
            if (GetVolumeInformation(
                volume,
                bVolumeName,
                (UInt32) bVolumeName.Capacity,
                ref sn,
                ref maximumComponentLength,
                ref fileSystemFlags,
                bFileSystemName,
                (UInt32) bFileSystemName.Capacity) == 0)
                return 0;

            // Abs makes the signed serial non-negative so that it can be compared with ToInt,
            // which only produces sums of non-negative digits.
            return (int)Math.Abs(sn);
        }

        public bool IsValid()
        {
            // The value is recomputed from Bex on every call, so a Bex changed after construction
            // is respected.
            return ToInt() == GetVolumeSerial();
        }

        public override string ToString()
        {
            return Bex + string.Format(" [{0}]", ToInt());
        }
    }
}
