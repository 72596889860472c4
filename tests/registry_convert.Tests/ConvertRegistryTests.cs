/*
 * Tests of ConvertRegistry.Convert, run against the real current-user registry and the
 * registration file in the app data folder. Each test seeds the old registry key, calls Convert,
 * then checks its return value, the registration file read back with XmlSerializer, and whether
 * the old key is gone. The constructor starts a fresh setup log and clears leftovers, and xUnit
 * calls Dispose after each test, so no key or file carries over into the next test.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;
using Xunit;

namespace Talnobex.Iso.Setup.Tools.Tests
{
    public class ConvertRegistryTests : IDisposable
    {
        private const string OldKey = @"Software\Talnobex Software\Talnobex Iso";

        public ConvertRegistryTests()
        {
            SetupLog.Start();
            // A run that stopped before its Dispose could leave the key or file behind, so the
            // same cleanup also runs first.
            Dispose(); // nothing left from a run before
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(OldKey, false);
            // The write-failure test puts an empty folder at the file's path, and File.Delete
            // cannot remove a folder, so it is deleted first.
            if (Directory.Exists(RegistrationFile))
                Directory.Delete(RegistrationFile);
            File.Delete(RegistrationFile);
        }

        private static string RegistrationFile
        {
            get { return FileSystem.GetAppDataPath("registration.mrg"); }
        }

        private static void SeedOldRegistration(string key)
        {
            using (RegistryKey reg = Registry.CurrentUser.CreateSubKey(OldKey))
            {
                reg.SetValue("name", "Anna");
                reg.SetValue("surname", "Berg");
                reg.SetValue("city", "Graz");
                reg.SetValue("street_number", "12a");
                // A null key leaves the "key" value unset, which is the case where Convert writes
                // no file.
                if (key != null)
                    reg.SetValue("key", key);
            }
        }

        private static bool OldKeyExists()
        {
            using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(OldKey))
                return reg != null;
        }

        [Fact]
        public void ConvertMovesTheRegistrationIntoTheFile()
        {
            SeedOldRegistration("BCAJK");

            Assert.Equal(IntPtr.Zero, ConvertRegistry.Convert());

            Registration r;
            using (var reader = new StreamReader(RegistrationFile))
                r = (Registration)new XmlSerializer(typeof(Registration)).Deserialize(reader);
            Assert.Equal("Anna", r.FirstName);
            Assert.Equal("Berg", r.LastName);
            Assert.Equal("Graz", r.City);
            Assert.Equal("12a", r.StreetNr);
            Assert.Equal("BCAJK", r.Key.Bex);
            Assert.True(r.Submitted);
            Assert.False(OldKeyExists());
        }

        [Fact]
        public void ConvertWithoutKeyWritesNoFileButRemovesTheOldEntries()
        {
            SeedOldRegistration(null);

            Assert.Equal(IntPtr.Zero, ConvertRegistry.Convert());

            Assert.False(File.Exists(RegistrationFile));
            Assert.False(OldKeyExists());
        }

        [Fact]
        public void ConvertLogsTheErrorWhenTheFileCannotBeWritten()
        {
            SeedOldRegistration("BCAJK");
            // A folder in place of the file makes the write fail, so Convert returns 1 and logs
            // the error marker.
            Directory.CreateDirectory(RegistrationFile);

            Assert.Equal(new IntPtr(1), ConvertRegistry.Convert());
            Assert.Contains("### Error. ###", SetupLog.Read());
        }
    }
}
