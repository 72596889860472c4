/*
 * Holds a user's registration details and license key, and migrates them from the current user's
 * registry into an XML file. Load hands off to LoadRegistry. LoadRegistry reads each value under
 * the product key in HKEY_CURRENT_USER and marks the record Submitted when a key value is present.
 * Only then does it write the record to the registration file with XmlSerializer. It deletes the
 * registry subtree in either case. Every path logs through FileSystem, so that log must be open
 * before this type is first used.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Xml.Serialization;
using Talnobex.Iso.Model.Base.Crypt;
using System.IO;

namespace Talnobex.Iso.Setup.Tools
{
    [Serializable]
    public class Registration
    {
        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = value; }
        }

        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }

        public string StreetName
        {
            get { return _StreetName; }
            set { _StreetName = value; }
        }

        public string StreetNr
        {
            get { return _StreetNr; }
            // StreetNr and ZipCode turn null into "". The other setters store null as given.
            set { _StreetNr = (value == null ? "" : value); }
        }

        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        public string ZipCode
        {
            get { return _ZipCode; }
            set { _ZipCode = (value == null ? "" : value); }
        }

        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }

        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public string Phone
        {
            get { return _Phone; }
            set { _Phone = value; }
        }

        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }

        /// <summary>
        /// Only the key's Bex string reaches the XML file.
        /// </summary>
        public BexKey Key { get; set; }

        public bool Submitted
        {
            get { return _submitted; }
            set { _submitted = value; }
        }

        private string _Country;
        private bool _submitted;

        /// <summary>
        /// XmlIgnore keeps Saved out of the file. It is true only after Save has run on this
        /// instance.
        /// </summary>
        [XmlIgnore]
        public bool Saved { get; private set; }

        /// <summary>
        /// This static initializer calls GetAppDataPath, which logs and creates the folder.
        /// FileSystem.Init therefore has to have opened the log before this type initializes.
        /// </summary>
        private static string RegistrationFilePath = FileSystem.GetAppDataPath("registration.mrg");

        public void Save()
        {
            FileSystem.Log("Speichere registration als Datei.", "Save REG");

            XmlSerializer s = new XmlSerializer(typeof(Registration));
            // The file is overwritten on each Save, not appended to.
            StreamWriter w = new StreamWriter(RegistrationFilePath);

            s.Serialize(w, this);

            w.Close();

            Saved = true;

            FileSystem.Log("Fertig gespeichert.", "Save REG");
        }

        public static Registration Load()
        {
            FileSystem.Log("Searching for existing registration.", "LOAD");

            return LoadRegistry();
        }

        /// <summary>
        /// A fresh instance starts with "" in these fields, while _Country starts as null.
        /// </summary>
        private string _FirstName = "", _LastName = "", _StreetName = "", _StreetNr = "",
            _City = "", _ZipCode = "", _Email = "", _Phone = "", _Company = "";

        /// <summary>
        /// Clear sets Submitted to false and gives an empty key whose value is 0.
        /// </summary>
        public Registration()
        {
            Clear();
        }

        private static Registration LoadRegistry()
        {
            FileSystem.Log("Reading registration from registry.", "LoadRegistry");

            FileSystem.Log("Erstelle leere Registration.", "LoadRegistry");
            Registration r = new Registration();

            RegistryKey reg = Registry.CurrentUser;
            
            FileSystem.Log(string.Format("Durchsuche {0} with {1} Subkeys", reg.Name, reg.SubKeyCount), "LoadRegistry");
                
            // The subkey is opened writable because DeleteSubKeyTree needs write access later.
            RegistryKey 
                regsoft = reg.OpenSubKey("Software").OpenSubKey("Talnobex Software", true);

            if (regsoft == null) // no Talnobex Software key found
            {
                FileSystem.Log("Keine Registry-Einträge für Talnobex Software gefunden.", "LoadRegistry");
            }
            else if (regsoft.GetSubKeyNames().Contains("Talnobex Iso", StringComparer.OrdinalIgnoreCase)) // user has made reg-entries
            {
                // The subkey name was matched ignoring case.
                FileSystem.Log("Regkey gefunden: Talnobex Iso", "LoadRegistry");

                // GetValue returns the "" default when the value name is missing, and ?? "" covers
                // a null result.
                r.FirstName     = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "name"          , "") ?? "";
                FileSystem.Log(string.Format("Lese First-Name: {0,30}.", r.FirstName), "LoadRegistry");

                r.LastName      = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "surname"       , "") ?? "";
                FileSystem.Log(string.Format(" Lese Last-Name: {0,30}.", r.LastName), "LoadRegistry");

                r.Phone         = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "phone"         , "") ?? "";
                FileSystem.Log(string.Format("     Lese Phone: {0,30}", r.Phone), "LoadRegistry");

                r.City          = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "city"          , "") ?? "";
                FileSystem.Log(string.Format("      Lese City: {0,30}", r.City), "LoadRegistry");

                r.Company       = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "company"       , "") ?? "";
                FileSystem.Log(string.Format("   Lese Company: {0,30}", r.Company), "LoadRegistry");

                r.Country       = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "country"       , "") ?? "";
                FileSystem.Log(string.Format("   Lese Country: {0,30}", r.Country), "LoadRegistry");

                r.Email         = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "email"         , "") ?? "";
                FileSystem.Log(string.Format("     Lese Email: {0,30}", r.Email), "LoadRegistry");

                r.StreetName    = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "street_name"   , "") ?? "";
                FileSystem.Log(string.Format("Lese Streetname: {0,30}", r.StreetName), "LoadRegistry");

                r.StreetNr      = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "street_number" , "") ?? "";
                FileSystem.Log(string.Format("  Lese Streetnr: {0,30}", r.StreetNr), "LoadRegistry");

                r.ZipCode       = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "zipcode"       , "") ?? "";
                FileSystem.Log(string.Format("       Lese Zip: {0,30}", r.ZipCode), "LoadRegistry");

                // The "none" default tells a missing key value apart from a stored one. Any stored
                // value, even an empty one, sets Submitted. The log masks a real key as *** but
                // shows "none" as it is.
                string bkey     = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Talnobex Software\Talnobex Iso", "key"           , "none") ?? "";
                FileSystem.Log(string.Format("       Lese BEX: {0,30}", bkey != "none" ? "***" : bkey), "LoadRegistry");

                if (bkey != "none")
                    r.Submitted = true;

                // A key is built even for "none". Its lowercase letters all fall outside A to K,
                // so it decodes to 0.
                r.Key = new BexKey(bkey);

                // Unsubmitted registrations are never written to a file.
                if (r.Submitted)
                    r.Save(); // Rewrites registration.mrg as XML-Data

                FileSystem.Log("Entferne sub-key-tree.", "LoadRegistry");

                // The subtree is removed whether or not Save ran, so unsubmitted registry data is
                // dropped. If Save throws, this step is skipped and the exception reaches the
                // caller.
                regsoft.DeleteSubKeyTree("Talnobex Iso");

                FileSystem.Log("Entfernt.", "LoadRegistry");
            }
            else
            {
                FileSystem.Log("Keine Registry-Einträge für Talnobex Iso gefunden.", "LoadRegistry");
            }

            // When no registry data was found, the result is an empty, unsaved instance.
            return r;
        }

        /// <summary>
        /// Only Submitted and Key are reset. The personal fields keep their current values.
        /// </summary>
        public void Clear()
        {
            Submitted = false;

            Key = new BexKey();
        }
    }
}
