using System.IO;
using Rallato.Shared.Nondb;

namespace Rallato.Common
{
    public enum OptionKey
    {
        DefaultProvider,
    }

    /// <summary>
    /// Practice-wide options, kept in Options.ini in the data folder so that every program and
    /// every later run sees the same values.
    /// </summary>
    public class OptionsProvider
    {
        private const string OPTIONS_SECTION = "Options";

        public static readonly OptionsProvider Default = new OptionsProvider();

        private static string OptionsFile
        {
            get { return Path.Combine(RegFuncs.GetDatabasePath(), "Options.ini"); }
        }

        public string GetOptionValue(OptionKey key, string defaultValue)
        {
            return RegFuncs.GetIniString(OPTIONS_SECTION, key.ToString(), defaultValue, OptionsFile);
        }

        public void SetOptionValue(OptionKey key, string value)
        {
            RegFuncs.WriteIniString(OPTIONS_SECTION, key.ToString(), value, OptionsFile);
        }
    }
}
