/*
 * Covers settings kept in files beneath the folder named by RALLATO_STUB_ROOT: INI entries in a
 * named file, entries in the INF store, and per-group INI files chosen by group name. It then
 * checks folder paths derived from that root and from ExePath, the server address lookup with its
 * fallback to a saved name;address pair, tutor mode read from the INF store, and spell checker
 * registry values derived from the exe and common paths.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Rallato.Shared.Nondb;
using Xunit;

namespace Rallato.Tests
{
    public class SettingsFileTests
    {
        /// <summary>
        /// Read on every access; when the variable is unset this is null and Path.Combine throws
        /// ArgumentNullException.
        /// </summary>
        internal static string StubRoot
        {
            get { return Environment.GetEnvironmentVariable("RALLATO_STUB_ROOT"); }
        }

        [Fact]
        public void IniValuesAreWrittenAndReadBack()
        {
            string ini = Path.Combine(StubRoot, "Versions.ini");
            // A successful write returns 1.
            Assert.Equal(1, RegFuncs.WriteIniString("Versions", "Client", "7.4", ini));
            RegFuncs.WriteIniString("Other", "Client", "other", ini);
            RegFuncs.WriteIniString("Versions", "Server", "7.3", ini);
            // Section and key lookups ignore case: "VERSIONS"/"client" finds the entry written as
            // "Versions"/"Client".
            Assert.Equal("7.4", RegFuncs.GetIniString("VERSIONS", "client", "none", ini));
            // Writing an existing key replaces its value and leaves Server and the Other section
            // untouched.
            RegFuncs.WriteIniString("Versions", "Client", "7.5", ini);
            Assert.Equal("7.5", RegFuncs.GetIniString("Versions", "Client", "none", ini));
            Assert.Equal("7.3", RegFuncs.GetIniString("Versions", "Server", "none", ini));
            Assert.Equal("other", RegFuncs.GetIniString("Other", "Client", "none", ini));
            Assert.Equal("none", RegFuncs.GetIniString("Versions", "Missing", "none", ini));
            // A file that does not exist gives the default instead of throwing.
            Assert.Equal("none", RegFuncs.GetIniString("Versions", "Client", "none", Path.Combine(StubRoot, "absent.ini")));
            // A blank or null file name is rejected with ArgumentException rather than falling
            // back to another file.
            Assert.Throws<ArgumentException>(() => RegFuncs.WriteIniString("Versions", "Client", "1", " "));
            Assert.Throws<ArgumentException>(() => RegFuncs.WriteIniString("Versions", "Client", "1", null));
        }

        [Fact]
        public void InfValuesAndGroupProfiles()
        {
            RegFuncs.WriteInfString("Practice", "Name", "Provider DDS 1234567890");
            Assert.Equal(1, RegFuncs.WriteInfValue("Practice", "Count", 42));
            // A null value is not stored and the call returns 0, against 1 for a stored value.
            Assert.Equal(0, RegFuncs.WriteInfValue("Practice", "Null", null));
            Assert.Equal("Provider DDS 1234567890", RegFuncs.GetInfString("practice", "NAME", "def"));
            // The size argument does not cut the result: with 5 the full 23-character string still
            // comes back.
            Assert.Equal("Provider DDS 1234567890", RegFuncs.GetInfString("Practice", "Name", "def", 5));
            Assert.Equal("Provider DDS 1234567890", RegFuncs.GetInfStringSize("Practice", "Name", "def", 1024));
            Assert.Equal("def", RegFuncs.GetInfString("Practice", "Missing", "def"));
            Assert.Equal(42, RegFuncs.ReadInfInt("Practice", "Count", 0));
            // An absent key returns the default, negative values included.
            Assert.Equal(-7, RegFuncs.ReadInfInt("Practice", "Missing", -7));

            string group = Path.Combine(StubRoot, "Front Desk.ini");
            RegFuncs.WriteIniString("Ledger", "Columns", "12", group);
            RegFuncs.WriteIniString("Ledger", "Title", "Front", group);
            // The group name selects "<group>.ini" in the stub root, so "Front Desk" reads the
            // file written above, and an unknown group such as "No Group" yields the default.
            Assert.Equal(12, RegFuncs.GetRegPrivateProfileInteger("Ledger", "Columns", 3, "Front Desk"));
            Assert.Equal(3, RegFuncs.GetRegPrivateProfileInteger("Ledger", "Missing", 3, "Front Desk"));
            Assert.Equal("Front", RegFuncs.GetRegPrivateProfileString("Ledger", "Title", "def", "Front Desk"));
            Assert.Equal("def", RegFuncs.GetRegPrivateProfileString("Ledger", "Missing", "def", "Front Desk"));
            Assert.Equal("def", RegFuncs.GetRegPrivateProfileString("Ledger", "Title", "def", "No Group"));
        }

        [Fact]
        public void FoldersComeFromTheProduct()
        {
            Isolated.Run(() =>
            {
                // Each folder is the stub root plus a fixed subfolder ending in "/".
                string root = StubRoot + "/";
                Assert.Equal(root + "Data/", RegFuncs.GetDatabasePath());
                Assert.Equal(root, RegFuncs.GetCommonPath());
                Assert.Equal(root + "Doc/", RegFuncs.GetDocPath());
                Assert.Equal(root + "Export/", RegFuncs.GetExportsPath());
                Assert.Equal(root + "WebUpdate/", RegFuncs.GetDxWebUpdatePath());
                Assert.Equal(root + "EClaims/", RegFuncs.GetEClaimsPath());

                Assert.Equal(root + "Pictures/", RegFuncs.GetPatientPicturePath());
                // The thumbnail path ends in a backslash after "Pictures/Thumbnails", and the
                // getter creates that folder on the way.
                Assert.Equal(root + @"Pictures/Thumbnails\", RegFuncs.GetPatientPictureThumbPath());
                Assert.True(Directory.Exists(root + "Pictures/Thumbnails"));

                RegFuncs.WriteAppSettings("General", "ExePath", "/opt/rallato", true);
                // The exe path gets a backslash appended before "QuickBill" and "QuickBill.ini"
                // are combined onto it.
                Assert.Equal(Path.Combine(@"/opt/rallato\", "QuickBill", "QuickBill.ini"), RegFuncs.GetQuickBillIniPath());
            });
            Isolated.Run(() =>
            {
                RegFuncs.WriteAppSettings("General", "ServerDataPath", "/srv/data/", true);
                // ServerDataPath leaves the local database path unchanged; only the instance's
                // server database path returns it.
                Assert.Equal(StubRoot + "/Data/", RegFuncs.GetDatabasePath());
                Assert.Equal("/srv/data/", new RegFuncsInstance().GetServerDatabasePath());
            });
        }

        [Fact]
        public void ServerAddressFallsBackToTheLastSuccessfulOne()
        {
            Isolated.Run(() =>
            {
                RegFuncs.WriteAppSettings("General", "ServerMachineName", "localhost", true);
                // With resolution working, localhost comes back as 127.0.0.1.
                Assert.Equal("127.0.0.1", RegFuncs.GetServerIpAddress());
            });
            Isolated.Run(() =>
            {
                RegFuncs.WriteAppSettings("General", "ServerMachineName", "dbserver", true);
                RegFuncs.WriteAppSettings("GENERAL", "SIMULATE_DNS_FAILURE", 1);
                RegFuncs.WriteAppSettings("General", "ServerMachineLastIP", "DBSERVER;127.0.0.5", true);
                Assert.Equal("127.0.0.5", RegFuncs.GetServerIpAddress());
            });
            Isolated.Run(() =>
            {
                RegFuncs.WriteAppSettings("General", "ServerMachineName", "otherserver", true);
                // A failed lookup with no saved entry for this name returns the machine name
                // itself; the switch is then turned off for later tests.
                Assert.Equal("otherserver", RegFuncs.GetServerIpAddress());
                RegFuncs.WriteAppSettings("GENERAL", "SIMULATE_DNS_FAILURE", 0);
            });

            string name, ip;
            // The saved entry must be exactly a non-empty name and a non-empty address split by
            // one semicolon; empty text, three parts, no name, no address or no separator all
            // return false.
            foreach (string bad in new[] { "", "a;b;c", ";127.0.0.5", "name;", "name" })
            {
                RegFuncs.WriteAppSettings("General", "ServerMachineLastIP", bad, true);
                Assert.False(RegFuncs.GetLastSuccessfulIPInfo(out name, out ip));
            }
            RegFuncs.WriteAppSettings("General", "ServerMachineLastIP", "srv;127.0.0.6", true);
            Assert.True(RegFuncs.GetLastSuccessfulIPInfo(out name, out ip));
            Assert.Equal(new[] { "srv", "127.0.0.6" }, new[] { name, ip });
        }

        [Fact]
        public void TutorModeAndSpellCheckSettings()
        {
            RegFuncs.WriteInfString("GENERAL", "TutorMode", "1");
            // The INF value "1" turns tutor mode on and "0" turns it off.
            Assert.True(RegFuncs.InTutorMode());
            RegFuncs.WriteInfString("GENERAL", "TutorMode", "0");
            Assert.False(RegFuncs.InTutorMode());

            RegFuncs.WriteAppSettings("General", "ExePath", @"C:\Rallato\", true);
            // A user lexicon list already set under the spell checker's key must survive
            // SetSpellCheckRegistries unchanged.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Wintertree\SSCE\").SetValue("UserLexFiles", "mine.tlx");
            RegFuncs.SetSpellCheckRegistries();
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Wintertree\SSCE\");
            // HelpFile is joined onto ExePath, while both lexicon folders are a Spellcheck folder
            // under the common path.
            Assert.Equal(Path.Combine(@"C:\Rallato\", "ssce.chm"), key.GetValue("HelpFile"));
            string lexPath = Path.Combine(RegFuncs.GetCommonPath(), "PelneroSQL", "Spellcheck");
            Assert.Equal(lexPath, key.GetValue("UserLexPath"));
            Assert.Equal(lexPath, key.GetValue("MainLexPath"));
            // Only the first main lexicon file is pinned; entries after the comma are not checked.
            Assert.StartsWith("ssceam.tlx,", (string)key.GetValue("MainLexFiles"));
            Assert.Equal("mine.tlx", key.GetValue("UserLexFiles"));
        }
    }
}
