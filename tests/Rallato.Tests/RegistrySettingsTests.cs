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
            RegFuncs.WriteAppSettings("L1Hive", "Name", "machine", true);
            RegFuncs.WriteAppSettings("L1Hive", "Count", 7, true);
            Assert.Equal("machine", RegFuncs.GetAppSettingsString("L1Hive", "Name", "def"));
            Assert.Equal(7u, RegFuncs.GetAppSettingsInt("L1Hive", "Count", 0));

            RegFuncs.WriteAppSettings("L1Hive", "Name", "user");
            RegFuncs.WriteAppSettings("L1Hive", "Count", "9", RegistryValueKind.String);
            Assert.Equal("user", RegFuncs.GetAppSettingsString("L1Hive", "Name", "def"));
            Assert.Equal(9u, RegFuncs.GetAppSettingsInt("L1Hive", "Count", 0));
            Assert.Equal("machine", RegFuncs.GetHklmAppSettingsString("L1Hive", "Name", "def"));
            Assert.Equal(7u, RegFuncs.GetHklmAppSettingsInt("L1Hive", "Count", 0));
            Assert.Equal("user", RegFuncs.ReadAppSettings("L1Hive", "Name", "def"));
            Assert.Equal("machine", RegFuncs.ReadAppSettings("L1Hive", "Name", "def", true));
            Assert.Equal("user", RegFuncs.ReadAppSettings("L1Hive", "Name", "def", false));

            Assert.Equal("def", RegFuncs.GetAppSettingsString("L1Hive", "Missing", "def"));
            Assert.Equal(3u, RegFuncs.GetHklmAppSettingsInt("L1Hive", "Missing", 3));
            Assert.Equal("def", RegFuncs.ReadAppSettings("L1Hive", "Missing", "def", false));
            Assert.False(RegFuncs.RunningAsSYSTEM());
        }

        [Fact]
        public void SkipListedGeneralValuesStayInLocalMachine()
        {
            RegFuncs.WriteAppSettings("General", "DocPath", "machine-doc", true);
            RegFuncs.WriteAppSettings("general", "DOCPATH", "user-doc");
            RegFuncs.WriteAppSettings("General", "DocPath", "user-doc");
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Pelnero Dental Systems, Inc.\Dentrix\General")?.GetValue("DocPath"));
            Assert.Equal("machine-doc", RegFuncs.ReadAppSettings("General", "DocPath", "def", false));
            Assert.Equal("machine-doc", RegFuncs.GetAppSettingsString("General", "DocPath", "def"));

            RegFuncs.WriteAppSettings("Other", "DocPath", "user-doc");
            Assert.Equal("user-doc", RegFuncs.ReadAppSettings("Other", "DocPath", "def", false));
        }

        [Fact]
        public void BoolReadsDwordAndTextInAnyCase()
        {
            RegFuncs.WriteAppSettings("L1Bool", "One", 1);
            RegFuncs.WriteAppSettings("L1Bool", "Zero", 0, true);
            RegFuncs.WriteAppSettings("L1Bool", "Text", "True");
            RegFuncs.WriteAppSettings("L1Bool", "Upper", "FALSE", true);
            RegFuncs.WriteAppSettings("L1Bool", "Bad", "yes");
            RegFuncs.WriteAppSettings("L1Bool", "TextOne", "1");
            RegFuncs.WriteAppSettings("L1Bool", "TextZero", "0", true);
            Assert.True(RegFuncs.GetAppSettingsBool("L1Bool", "One", false));
            Assert.False(RegFuncs.GetAppSettingsBool("L1Bool", "Zero", true));
            Assert.True(RegFuncs.GetAppSettingsBool("L1Bool", "Text", false));
            Assert.False(RegFuncs.GetAppSettingsBool("L1Bool", "Upper", true));
            Assert.True(RegFuncs.GetAppSettingsBool("L1Bool", "Bad", true));
            Assert.True(RegFuncs.GetAppSettingsBool("L1Bool", "TextOne", false));
            Assert.False(RegFuncs.GetAppSettingsBool("L1Bool", "TextZero", true));
            Assert.True(RegFuncs.GetAppSettingsBool("L1Bool", "Missing", true));
        }

        [Fact]
        public void SubKeysAreListedAndDeleted()
        {
            Assert.Empty(RegFuncs.GetSubKeyNames("L1Sub"));
            RegFuncs.WriteAppSettings(@"L1Sub\Machine", "V", "1", true);
            Assert.Equal(new[] { "machine" }, Lower(RegFuncs.GetSubKeyNames("L1Sub")));

            RegFuncs.WriteAppSettings(@"L1Sub\A\Child", "V", "1");
            RegFuncs.WriteAppSettings(@"L1Sub\B", "V", "2");
            RegFuncs.WriteAppSettings("L1Sub", "Value", "x");
            Assert.Equal(new[] { "a", "b" }, Lower(RegFuncs.GetSubKeyNames("L1Sub")));

            RegFuncs.DeleteSubKeyTree("L1Sub", "A");
            Assert.Equal(new[] { "b" }, Lower(RegFuncs.GetSubKeyNames("L1Sub")));
            RegFuncs.DeleteRegistryObject("L1Sub", "Value");
            Assert.Equal("gone", RegFuncs.GetAppSettingsString("L1Sub", "Value", "gone"));
            RegFuncs.DeleteRegistryObject("L1Sub", "Value");
        }

        // Key names are case-insensitive (Mono keeps them in lower case).
        private static string[] Lower(string[] names)
        {
            string[] lower = Array.ConvertAll(names, n => n.ToLowerInvariant());
            Array.Sort(lower);
            return lower;
        }

        [Fact]
        public void PatientEducationAndExePathSettings()
        {
            Assert.Equal("def", RegFuncs.GetPatEdSettingsString("L1PatEd", "PATH", "def"));
            Registry.CurrentUser.CreateSubKey(@"Software\Pelnero Dental Systems, Inc.\DENTRIX Patient Education\L1PatEd").SetValue("PATH", "/pated/");
            Assert.Equal("/pated/", RegFuncs.GetPatEdSettingsString("L1PatEd", "PATH", "def"));

            RegFuncs.WriteAppSettings("General", "ExePath", @"C:\Rallato", true);
            Assert.Equal(@"C:\Rallato\", new RegFuncsInstance().GetPelneroExePath());
            Assert.Equal(RegFuncs.GetServerMachine(), new RegFuncsInstance().GetServerMachine());
        }
    }
}
