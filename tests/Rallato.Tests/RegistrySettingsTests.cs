/*
 * Exercises RegFuncs' two-hive registry settings: a write with the trailing flag true goes to the
 * local machine hive, otherwise to the current user. The plain getters return the user value when
 * one exists, else the machine value, else the caller's default, while the Hklm getters and
 * ReadAppSettings with true read only the machine hive. Some General values are kept out of the
 * user hive entirely, and the remaining tests cover boolean parsing, subkey listing and deletion,
 * and the separate patient education key.
 */
using System;
using Microsoft.Win32;
using Rallato.Shared.Nondb;
using Xunit;

namespace Rallato.Tests
{
    public class RegistrySettingsTests
    {
        [Fact]
        public void CurrentUserOverridesLocalMachine()
        {
            // Values start in the machine hive only, so the plain getters must fall back to it.
            RegFuncs.WriteAppSettings("HiveOrder", "Name", "machine", true);
            RegFuncs.WriteAppSettings("HiveOrder", "Count", 7, true);
            Assert.Equal("machine", RegFuncs.GetAppSettingsString("HiveOrder", "Name", "def"));
            Assert.Equal(7u, RegFuncs.GetAppSettingsInt("HiveOrder", "Count", 0));

            RegFuncs.WriteAppSettings("HiveOrder", "Name", "user");
            // Count is stored in the user hive as the text "9" yet GetAppSettingsInt returns 9u,
            // so the integer getter accepts string values too.
            RegFuncs.WriteAppSettings("HiveOrder", "Count", "9", RegistryValueKind.String);
            Assert.Equal("user", RegFuncs.GetAppSettingsString("HiveOrder", "Name", "def"));
            Assert.Equal(9u, RegFuncs.GetAppSettingsInt("HiveOrder", "Count", 0));
            Assert.Equal("machine", RegFuncs.GetHklmAppSettingsString("HiveOrder", "Name", "def"));
            Assert.Equal(7u, RegFuncs.GetHklmAppSettingsInt("HiveOrder", "Count", 0));
            Assert.Equal("user", RegFuncs.ReadAppSettings("HiveOrder", "Name", "def"));
            // The bool picks the hive: true reads local machine, false reads current user, and
            // leaving it out gives the user value here.
            Assert.Equal("machine", RegFuncs.ReadAppSettings("HiveOrder", "Name", "def", true));
            Assert.Equal("user", RegFuncs.ReadAppSettings("HiveOrder", "Name", "def", false));

            Assert.Equal("def", RegFuncs.GetAppSettingsString("HiveOrder", "Missing", "def"));
            Assert.Equal(3u, RegFuncs.GetHklmAppSettingsInt("HiveOrder", "Missing", 3));
            Assert.Equal("def", RegFuncs.ReadAppSettings("HiveOrder", "Missing", "def", false));
            // The tests run under an ordinary account, so RunningAsSYSTEM must be false.
            Assert.False(RegFuncs.RunningAsSYSTEM());
        }

        [Fact]
        public void SkipListedGeneralValuesStayInLocalMachine()
        {
            RegFuncs.WriteAppSettings("General", "DocPath", "machine-doc", true);
            // Neither user write, including this one with different letter case, reaches the user
            // hive: DocPath under General is skip-listed and matched without regard to case.
            RegFuncs.WriteAppSettings("general", "DOCPATH", "user-doc");
            RegFuncs.WriteAppSettings("General", "DocPath", "user-doc");
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Pelnero Dental Systems, Inc.\Dentrix\General")?.GetValue("DocPath"));
            // Even an explicit user-hive read returns the machine value for a skip-listed name.
            Assert.Equal("machine-doc", RegFuncs.ReadAppSettings("General", "DocPath", "def", false));
            Assert.Equal("machine-doc", RegFuncs.GetAppSettingsString("General", "DocPath", "def"));

            // The skip list is tied to the section, so the same name under Other is stored in and
            // read from the user hive.
            RegFuncs.WriteAppSettings("Other", "DocPath", "user-doc");
            Assert.Equal("user-doc", RegFuncs.ReadAppSettings("Other", "DocPath", "def", false));
        }

        [Fact]
        public void BoolReadsDwordAndTextInAnyCase()
        {
            RegFuncs.WriteAppSettings("Switches", "One", 1);
            RegFuncs.WriteAppSettings("Switches", "Zero", 0, true);
            RegFuncs.WriteAppSettings("Switches", "Text", "True");
            RegFuncs.WriteAppSettings("Switches", "Upper", "FALSE", true);
            RegFuncs.WriteAppSettings("Switches", "Bad", "yes");
            RegFuncs.WriteAppSettings("Switches", "TextOne", "1");
            RegFuncs.WriteAppSettings("Switches", "TextZero", "0", true);
            Assert.True(RegFuncs.GetAppSettingsBool("Switches", "One", false));
            Assert.False(RegFuncs.GetAppSettingsBool("Switches", "Zero", true));
            Assert.True(RegFuncs.GetAppSettingsBool("Switches", "Text", false));
            Assert.False(RegFuncs.GetAppSettingsBool("Switches", "Upper", true));
            // With a default of true, the text "yes" reads as true, so this line passes whether
            // that text is parsed or the default is used.
            Assert.True(RegFuncs.GetAppSettingsBool("Switches", "Bad", true));
            // Numeric text is accepted as well: "1" is true and "0" false.
            Assert.True(RegFuncs.GetAppSettingsBool("Switches", "TextOne", false));
            Assert.False(RegFuncs.GetAppSettingsBool("Switches", "TextZero", true));
            Assert.True(RegFuncs.GetAppSettingsBool("Switches", "Missing", true));
        }

        [Fact]
        public void SubKeysAreListedAndDeleted()
        {
            // Needs a hive without a Groups key, otherwise subkeys left by earlier runs would be
            // listed.
            Assert.Empty(RegFuncs.GetSubKeyNames("Groups"));
            RegFuncs.WriteAppSettings(@"Groups\Machine", "V", "1", true);
            Assert.Equal(new[] { "machine" }, Lower(RegFuncs.GetSubKeyNames("Groups")));

            RegFuncs.WriteAppSettings(@"Groups\A\Child", "V", "1");
            RegFuncs.WriteAppSettings(@"Groups\B", "V", "2");
            RegFuncs.WriteAppSettings("Groups", "Value", "x");
            // Once the user hive has its own Groups key only its subkeys are listed, so Machine
            // from the local machine hive drops out; the plain value "Value" never appears as a
            // subkey.
            Assert.Equal(new[] { "a", "b" }, Lower(RegFuncs.GetSubKeyNames("Groups")));

            // The tree delete removes A together with its Child subkey.
            RegFuncs.DeleteSubKeyTree("Groups", "A");
            Assert.Equal(new[] { "b" }, Lower(RegFuncs.GetSubKeyNames("Groups")));
            RegFuncs.DeleteRegistryObject("Groups", "Value");
            Assert.Equal("gone", RegFuncs.GetAppSettingsString("Groups", "Value", "gone"));
            // Deleting a value that is already gone must not throw.
            RegFuncs.DeleteRegistryObject("Groups", "Value");
        }

        // Key names are case-insensitive (Mono keeps them in lower case).
        private static string[] Lower(string[] names)
        {
            string[] lower = Array.ConvertAll(names, n => n.ToLowerInvariant());
            // Sorting removes any dependence on the order in which keys are enumerated.
            Array.Sort(lower);
            return lower;
        }

        [Fact]
        public void PatientEducationAndExePathSettings()
        {
            Assert.Equal("def", RegFuncs.GetPatEdSettingsString("Library", "PATH", "def"));
            // The key is written straight into the user hive, outside the app settings path, and
            // GetPatEdSettingsString finds it there.
            Registry.CurrentUser.CreateSubKey(@"Software\Pelnero Dental Systems, Inc.\DENTRIX Patient Education\Library").SetValue("PATH", "/pated/");
            Assert.Equal("/pated/", RegFuncs.GetPatEdSettingsString("Library", "PATH", "def"));

            RegFuncs.WriteAppSettings("General", "ExePath", @"C:\Rallato", true);
            // The instance exe path getter appends a backslash when it is absent: "C:\Rallato"
            // becomes "C:\Rallato\".
            Assert.Equal(@"C:\Rallato\", new RegFuncsInstance().GetPelneroExePath());
            Assert.Equal(RegFuncs.GetServerMachine(), new RegFuncsInstance().GetServerMachine());
        }
    }
}
